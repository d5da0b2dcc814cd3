/// <summary>
/// The campaign's tutorial window, which also explains an over- or under-stimulated chip the
/// first time one bursts (the campaign data records that it was seen).
/// </summary>
public class TutorialWindowCampaign : TutorialWindow
{
	public void ShowOverStimulatedTutorial()
	{
		ShowPages("OverStimulated");
	}

	public void ShowUnderStimulatedTutorial()
	{
		ShowPages("UnderStimulated");
	}
}
