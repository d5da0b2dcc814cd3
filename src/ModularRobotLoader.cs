/*
 * Sets up the lab robots at startup. Each slot of modRobs is rebuilt from the robot name saved for
 * that slot in the creative game data, or from the matching default robot if there is none, then
 * moved to the matching robotPositions entry.
 */
using System.Collections.Generic;
using UnityEngine;

[ExecuteInEditMode]
public class ModularRobotLoader : MonoBehaviorSingleton<ModularRobotLoader>
{

	[SerializeField]
	private CustomModRobData[] modRobData;

	[SerializeField]
	public GameObject[] robotPositions;

	[SerializeField]
	public List<ModularRobot> modRobs;

	private void Awake()
	{
		if(modRobs == null)
        {
			modRobs = new List<ModularRobot>(modRobData.Length);
		}

		// On a size mismatch with modRobData, the existing robots are destroyed and the list is
		// recreated. A new list has capacity only and a Count of 0, so the loops below then load
		// nothing.
		if(modRobs.Count != modRobData.Length)
		{
			for (int i = 0; i < modRobs.Count; i++)
			{
				if(modRobs[i] != null)
				{
					Destroy(modRobs[i].gameObject);
				}
			}
			modRobs = new List<ModularRobot>(modRobData.Length);
		}

		// Because of ExecuteInEditMode this also runs in the editor, but loading happens only in
		// play mode with a GameManager present.
		if (Application.isPlaying)
		{
            if (!GameManager.SingletonExists()) return;

            if (GameManager.singleton.creativeGameData == null)
			{
				GameManager.singleton.LoadCreativeData();
			}

			string[] savedCustomRobotNames = ((CreativeGameData)GameManager.singleton.creativeGameData).labRobots;

			if (savedCustomRobotNames != null)
			{
				for (int i = 0; i < savedCustomRobotNames.Length && i < modRobs.Count; i++)
				{
					modRobs[i].ReturnRobotToPool();
					// An empty name falls back to this slot's built-in default, decoded from
					// protobuf bytes.
					if (string.IsNullOrEmpty(savedCustomRobotNames[i]))
					{
						CustomModRobData defaultData = Utils.GlobalUtils.ProtoBufFromByteArray<CustomModRobData>(ModularRobotsManager.singleton.defaultModRobots[i].bytes);
						ModularRobotsManager.singleton.LoadRobot(modRobs[i], defaultData);
					}
					else
					{
						ModularRobotsManager.singleton.LoadRobot(modRobs[i], savedCustomRobotNames[i]);
					}

					if (robotPositions.Length > i)
					{
						modRobs[i].transform.position = robotPositions[i].transform.position;
					}
				}
			}
			else
			{
				// With no saved names at all, every slot uses its default, up to the shorter of
				// the two lists.
				for (int i = 0; i < ModularRobotsManager.singleton.defaultModRobots.Length && i < modRobs.Count; i++)
                {
					modRobs[i].ReturnRobotToPool();
					CustomModRobData defaultData = Utils.GlobalUtils.ProtoBufFromByteArray<CustomModRobData>(ModularRobotsManager.singleton.defaultModRobots[i].bytes);
					ModularRobotsManager.singleton.LoadRobot(modRobs[i], defaultData);
				
					if (robotPositions.Length > i)
					{
						modRobs[i].transform.position = robotPositions[i].transform.position;
					}
				}
			}
		}
	}
}
