/*
 * Drives an external speech executable at fliteFilePath from the editor to write one WAV file per
 * Phonemes name, plus a one-off test utterance. Because the component runs in edit mode, Update
 * polls the test and run flags on each editor update, clears a flag and then acts, so ticking one
 * in the inspector fires a single pass. Both passes build the same voice choice and optional
 * --setf parameters. The run pass also derives a folder name from them and blocks on WaitForExit
 * for each phoneme in turn.
 */
using UnityEngine;
using System.Diagnostics;
using System.IO;
using System.Globalization;

[ExecuteInEditMode]
public class FliteVoiceGenerator : MonoBehaviour
{
    public string fliteFilePath;
    /// <summary>
    /// Names are passed as the -voice value as they stand; kal gets no -voice flag at all.
    /// </summary>
    public enum FliteVoices { kal, awb, rms, slt };
    public FliteVoices fliteVoice;
    string voiceName;
    [Range( 0.5f, 2.0f )]
    public float stretch = 1;
    [Range( 0, 700 )]
    public float targetMean = 150;
    [Range( -1000, 1000 )]
    public float stdDev = 20;

    public bool useVoiceFromPath;
    public string voicePath;
    public bool useStretch;
    public bool useTargetMean;
    public bool useStdDev;
    public bool test;
    public string testString = "hello world";
    public bool run;

    void Update()
    {
        if( test )
        {
            test = false;
            Process fliteProcess = new Process();
            fliteProcess.StartInfo.FileName = fliteFilePath;
            fliteProcess.StartInfo.UseShellExecute = false;
            fliteProcess.StartInfo.RedirectStandardOutput = true;
            string voice = fliteVoice.ToString();
            if( useVoiceFromPath )
            {
                voice = voicePath.Replace( '\\', '/' );
            }
            // A null text becomes empty and double quotes are backslash-escaped, so the text stays
            // inside one quoted argument; e.g. say "hi" becomes say \"hi\".
            string escapedTestString = ( testString ?? string.Empty ).Replace( "\"", "\\\"" );
            if( useVoiceFromPath || fliteVoice != FliteVoices.kal )
            {
                fliteProcess.StartInfo.Arguments = "-voice \"" + voice + "\" \"" + escapedTestString + "\"";
            }
            else
            {
                fliteProcess.StartInfo.Arguments = "\"" + escapedTestString + "\"";
            }            
            if( useStretch )
            {
                fliteProcess.StartInfo.Arguments += " --setf duration_stretch=" + stretch.ToString( "0.0" );
            }
            if( useTargetMean )
            {
                fliteProcess.StartInfo.Arguments += " --setf int_f0_target_mean=" + targetMean.ToString( "0.0" );
            }
            if( useStdDev )
            {
                fliteProcess.StartInfo.Arguments += " --setf int_f0_target_stddev=" + stdDev.ToString( "0.0" );
            }
            UnityEngine.Debug.Log( fliteProcess.StartInfo.FileName + " " + fliteProcess.StartInfo.Arguments );
            fliteProcess.Start();
            fliteProcess.WaitForExit();
        }
        if( run )
        {
            run = false;
            if( useVoiceFromPath )
            {
                FileInfo fileInfo = new FileInfo( voicePath );
                voiceName = Path.GetFileNameWithoutExtension( fileInfo.Name );
            }
            else
            {
                voiceName = fliteVoice.ToString();
            }
            // Each enabled setting appends a prefix and a one-decimal value. For example, voice
            // slt with only stretch 1.2 and stdDev 20 enabled gives "slts1.2sd20.0" under a
            // dot-decimal culture, so different settings get different folders.
            if( useStretch )
            {
                voiceName += "s" + stretch.ToString( "0.0" );
            }
            if( useTargetMean )
            {
                voiceName += "tm" + targetMean.ToString( "0.0" );
            }
            if( useStdDev )
            {
                voiceName += "sd" + stdDev.ToString( "0.0" );
            }
            // Application.dataPath is the project's Assets folder in the editor, so output goes
            // under Assets/Voices/<voiceName>.
            string voiceFilePath = Application.dataPath + "/Voices/" + voiceName;
            if( !Directory.Exists( voiceFilePath ) )
            {
                Directory.CreateDirectory( voiceFilePath );
            }

            // One process runs per Phonemes name. The name is the output file name and,
            // lowercased, the phoneme text, so a name X gives text "x" and file X.wav.
            string[] phonemeNames = System.Enum.GetNames( typeof( Phonemes ) );
            foreach( string phoneme in phonemeNames )
            {
                Process fliteProcess = new Process();
                fliteProcess.StartInfo.FileName = fliteFilePath;
                fliteProcess.StartInfo.UseShellExecute = false;
                fliteProcess.StartInfo.RedirectStandardOutput = true;
                // The relative .wav names resolve against this working directory, so the files
                // land in the voice folder.
                fliteProcess.StartInfo.WorkingDirectory = voiceFilePath;
                string phonemeText = phoneme.ToLower();
                string voice = fliteVoice.ToString();
                if( useVoiceFromPath )
                {
                    voice = voicePath.Replace( '\\', '/' );
                }
                if( useVoiceFromPath || fliteVoice != FliteVoices.kal )
                {
                    fliteProcess.StartInfo.Arguments = "-voice \"" + voice + "\" -p \"" + phonemeText + "\" -o " + phoneme + ".wav";
                }
                else
                {
                    // The default voice sends the phoneme twice in the -p text and gives the
                    // output file as a bare trailing argument.
                    fliteProcess.StartInfo.Arguments = "-p \"" + phonemeText + " " + phonemeText + "\" " + phoneme + ".wav";
                }
                if( useStretch )
                {
                    // InvariantCulture keeps a dot decimal separator in the value whatever the
                    // system locale is.
                    fliteProcess.StartInfo.Arguments += " --setf duration_stretch=" + stretch.ToString( "0.0", CultureInfo.InvariantCulture );
                }
                if( useTargetMean )
                {
                    fliteProcess.StartInfo.Arguments += " --setf int_f0_target_mean=" + targetMean.ToString( "0.0", CultureInfo.InvariantCulture );
                }
                if( useStdDev )
                {
                    fliteProcess.StartInfo.Arguments += " --setf int_f0_target_stddev=" + stdDev.ToString( "0.0", CultureInfo.InvariantCulture );
                }
                UnityEngine.Debug.Log( fliteProcess.StartInfo.FileName + " " + fliteProcess.StartInfo.Arguments );
                fliteProcess.Start();
                // Waiting here runs the phonemes one after another and keeps the editor blocked
                // until the last file is written.
                fliteProcess.WaitForExit();
            }
        }
    }
}
