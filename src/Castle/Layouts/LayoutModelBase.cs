/*
 * Builds a layout's top window on demand from an XML resource at LayoutPath. The etc and main text
 * sources are loaded first, so they exist before the window tree is read. Reading TopWindow
 * triggers loadTopWindow, which calls the overridable loadUI hook and then raises OnLoadUI; any
 * exception on this path is logged to the Unity console rather than thrown. The text managers are
 * also created on first access, each linked to the global dtManager. destroy, reached from Dispose
 * and from the finalizer, tears down the window and both text managers.
 */
namespace Castle.Layouts {
  using System;
  using System.Xml.Serialization;
  using System.Xml;
  using Castle.Generics;
  using RML;
  using Weland.Collections;

  /// <summary>
  /// LayoutModelBase loads the UI window tree of a layout together with its text sources.
  /// loadUI can be overridden to control what is set up once the layout has been loaded.
  /// </summary>
  public class LayoutModelBase : LayoutModel, LayoutModelReadonly, IDisposable, iGloballyUniqueID {

    /// <summary>
    /// Null means the layout is not loaded; IsLoaded and the TopWindow getter both test this.
    /// </summary>
    private cuiWindow topWindow = null;

    public delegate void LayoutModelBaseDel ( LayoutModel sender );
    public event LayoutModelBaseDel OnLoadUI;

    [XmlAttribute]
    public string UID {
      get { return uid; }
      set { uid = value; }
      }
    protected string uid = string.Empty;

    public void generateGUID () {
      // Replaces any UID already set, including one read from XML.
      UID = System.Guid.NewGuid().ToString();
      }

    public LayoutModelBase() {
      }

    ~LayoutModelBase() {
      // The finalizer repeats the Dispose teardown; each step in destroy checks for null, so a
      // second run changes nothing.
      Dispose();
      }

    public virtual void Dispose () {
      destroy();
      }

    public void destroy () {
      destroyTopWindow();
      unloadTextSource();
      }

    public bool IsLoaded {
      get { return topWindow != null; }
      }

    [XmlIgnore]
    public cuiWindow TopWindow {
      get {
        if (topWindow == null) {
          loadTopWindow();
          }
        return topWindow;
        }
      }

		
    public void loadTopWindow () {
      if (topWindow == null) {
        try {
          loadTextSource();

          cuiLayoutReader_XML layoutReader = new cuiLayoutReader_XML();

          layoutReader.loadFromResource(LayoutPath);
          topWindow = layoutReader.getTopWindow();

          // topWindow is already stored at this point, so an override of loadUI can read TopWindow
          // without triggering another load.
          loadUI();

          if (OnLoadUI != null ) OnLoadUI (this);
          }
        catch(Exception ex) { 
          // The exception is swallowed, so TopWindow can return null if reading the layout failed
          // before the window was stored.
          UnityEngine.Debug.LogError("CogentProject.Page Exception: "+ex.Message+" \n"+ex.StackTrace);
          }

        }
      }

    protected virtual void loadUI () {
      }

    public void destroyTopWindow () {
      if(topWindow != null) {
        topWindow.destroy();
        topWindow = null;
        }
      }

    private string layoutPath = string.Empty;

    public string LayoutPath {
      get {
        // The getter stores its normalised value as well as returning it, e.g. "ui\\main.xml"
        // becomes "ui/main.xml".
        return layoutPath = layoutPath.Replace("\\","/");
        }
      set {
        // Setting a different path discards the loaded window, so the next TopWindow access
        // reloads it from the new path; the text managers are kept.
        if(layoutPath != value) {
          layoutPath = value;
          if(topWindow != null) topWindow.destroy();
          topWindow = null;
          }
        }
      }

    private string mainTextPath = string.Empty;

    [XmlElement("MainTextPath")]
    public string MainTextPath {
      get {
        // Uses the same backslash-to-slash normalisation as LayoutPath.
        return mainTextPath = mainTextPath.Replace("\\","/");
        }
      set { 
        // Setting the path does not reload an existing manager; the new path is read only after
        // unloadTextSource and a fresh access.
        mainTextPath = value;
        }
      }

    private string etcTextPath = string.Empty;

    [XmlElement("EtcTextPath")]
    public string EtcTextPath {
      get {
        return etcTextPath = etcTextPath.Replace("\\","/");
        }
      set { 
        etcTextPath = value;
        }
      }

    private dtSourceManager mainTextManager = null;

    [XmlIgnore]
    public dtSourceManager MainTextManager {
      get {
        if(mainTextManager == null) {
          loadTextSource();
          }
        return mainTextManager;
        }
      }

    private dtSourceManager etcTextManager = null;

    [XmlIgnore]
    public dtSourceManager EtcTextManager {
      get {
        if(etcTextManager == null) {
          loadTextSource();
          }
        return etcTextManager;
        }
      }

    /// <summary>
    /// Each manager is built only if it is null, so calling this repeatedly loads each source at
    /// most once.
    /// </summary>
    public void loadTextSource() {
      if(etcTextManager == null) {
        dtReader_CSharpXML etcReader = new dtReader_CSharpXML();
        etcReader.loadFromResource(EtcTextPath);

        etcTextManager = new dtSourceManager();
        // The manager is linked to the global dtManager before the source file is read into it.
        etcTextManager.linkManager(dtManager.getDTManager());
        etcTextManager.readSourceFile(etcReader);
        }

      if(mainTextManager == null) {
        dtReader_CSharpXML mainReader = new dtReader_CSharpXML();
        mainReader.loadFromResource(MainTextPath);

        mainTextManager = new dtSourceManager();
        mainTextManager.linkManager(dtManager.getDTManager());
        mainTextManager.readSourceFile(mainReader);
        }
      }

    public void unloadTextSource() {
      if(etcTextManager != null) etcTextManager.destroy();
      if(mainTextManager != null) mainTextManager.destroy();
      // Clearing both fields lets the next MainTextManager or EtcTextManager access reload from
      // the current paths.
      etcTextManager = null;
      mainTextManager = null;
      }
      
    }
  }
