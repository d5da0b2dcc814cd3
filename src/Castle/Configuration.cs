/*
 * Holds process-wide static switches and counters, including a warning threshold of 6 and a
 * running count of perspective window instances.
 */
namespace Castle {
  public class Configuration {

        
    static public bool EnableThreads = false;
    static public bool EnableMobileMoviePlugin;
    static public bool EnableHighResolutionFonts;


    static public int PERSPECTIVE_WINDOW_INSTANCE_WARNING_THRESHOLD = 6;

    static public int PERSPECTIVE_WINDOW_INSTANCE_COUNT = 0;

    }
  }
