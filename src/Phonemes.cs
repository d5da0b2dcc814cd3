/// <summary>
/// The 39 ARPAbet phones of the pronouncing dictionary, AA first and ZH last.
/// </summary>
public enum Phonemes
{
	AA, AE, AH, AO, AW, AY, B, CH, D, DH, EH, ER, EY, F, G, HH, IH, IY, JH, K,
	L, M, N, NG, OW, OY, P, R, S, SH, T, TH, UH, UW, V, W, Y, Z, ZH
}
