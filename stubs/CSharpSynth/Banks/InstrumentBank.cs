// Stands in for CSharpSynth's InstrumentBank: the instrument list read from the bank list text (one
// instrument a line, name first) plus user SFZ files, and which of them are loaded.
using System;
using System.Collections.Generic;

namespace CSharpSynth.Banks
{
	public class InstrumentBank
	{
		readonly string bankPath;
		readonly List<Instrument> instruments = new List<Instrument>();
		readonly List<Instrument> userInstruments = new List<Instrument>();

		public InstrumentBank(string bankPath)
		{
			this.bankPath = bankPath;
			ReadList();
		}

		// Reads the list from the Resources text asset.
		internal static string ReadBankText(string bankPath)
		{
			var asset = UnityEngine.Resources.Load<UnityEngine.TextAsset>(bankPath);
			if (asset != null) return asset.text;
			UnityEngine.Debug.LogError("Instrument bank list not found: " + bankPath);
			return string.Empty;
		}

		void ReadList()
		{
			instruments.Clear();
			foreach (string line in ReadBankText(bankPath).Split(new[] { "\r\n", "\n" }, StringSplitOptions.None)) {
				if (line.Trim().Length == 0 || line.StartsWith("#")) continue;
				instruments.Add(Instrument.FromBankLine(line));
			}
			instruments.AddRange(userInstruments);
		}

		// Reads the list again and keeps loaded only the named instruments.
		public void ReloadBank(List<string> keep)
		{
			var wasLoaded = new HashSet<string>();
			foreach (var inst in instruments) {
				if (inst.Loaded && keep.Contains(inst.Name)) wasLoaded.Add(inst.Name);
				inst.Unload();
			}
			ReadList();
			foreach (var inst in instruments) if (wasLoaded.Contains(inst.Name)) inst.Load();
		}

		public Instrument addInstrument(string name)
		{
			var inst = getInstrument(name);
			if (inst != null) inst.Load();
			return inst;
		}

		public void Clear()
		{
			foreach (var inst in instruments) inst.Unload();
		}

		public int getInstrumentIndex(string name)
		{
			return instruments.FindIndex(i => i.Name == name);
		}

		public Instrument getInstrument(int index)
		{
			return index >= 0 && index < instruments.Count ? instruments[index] : null;
		}

		public Instrument getInstrument(string name)
		{
			return getInstrument(getInstrumentIndex(name));
		}

		public string getNextInstrument(string name)
		{
			if (instruments.Count == 0) return name;
			int i = getInstrumentIndex(name);
			return instruments[(i + 1) % instruments.Count].Name;
		}

		public string getPreviousInstrument(string name)
		{
			if (instruments.Count == 0) return name;
			int i = getInstrumentIndex(name);
			return instruments[i <= 0 ? instruments.Count - 1 : i - 1].Name;
		}

		public void AddSFZToInstrumentList(string name, string sfzPath, int bandMember, int modularBandMember, bool isDrums)
		{
			var inst = new Instrument {
				Name = name, SfzPath = sfzPath, IsDrums = isDrums, BandMember = bandMember,
				ModularBandMember = modularBandMember, Wave = Instrument.GuessWave(name, isDrums)
			};
			userInstruments.Add(inst);
			instruments.Add(inst);
		}
	}
}
