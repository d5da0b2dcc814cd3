 /*
  * Holds a serialized scene asset reference together with its name. The implicit conversion to
  * string yields that stored name, so an instance can be passed straight to scene-loading calls
  * that take a name.
  */
 using UnityEngine;
 
[System.Serializable]
 public class SceneField 
 {
     [SerializeField]
     private Object m_SceneAsset;
 
     [SerializeField]
     private string m_SceneName = string.Empty;
     public string SceneName { get { return m_SceneName; }}

     public Object SceneAsset { get { return m_SceneAsset; }}
 
     // makes it work with the existing Unity methods (LoadLevel/LoadScene)
     public static implicit operator string(SceneField sceneField)
     {
         return sceneField.SceneName;
     }
 }
