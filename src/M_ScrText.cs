/*
 * Serves as a lazily created singleton that holds debug text for a frame rate, a server address,
 * progress and a message list. Start sets a green style with a font size that depends on the
 * device type, and keeps the object alive across scene loads. Update counts frames and adds
 * elapsed time. Once a second it rewrites TextFrame with that count and the last server string,
 * then resets both counters. Callers feed the other fields through AddText, SetProgressText,
 * SetServerBasedURL and ClearList.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class M_ScrText : MonoBehaviour 
{
    #region Singleton
    private static M_ScrText _instance;
    
    public static M_ScrText Instance
    {
        get
        {
            // Unity's bool test treats a destroyed object as missing. In that case the getter
            // first searches the scene and then creates a GameObject named "Manager_ScrText" with
            // this component.
            if(!_instance)
            {
                    _instance = FindObjectOfType(typeof(M_ScrText)) as M_ScrText;
                    if(!_instance)
                        _instance = (new GameObject() { name = "Manager_ScrText" }).AddComponent(typeof(M_ScrText)) as M_ScrText;
            }
            
            return _instance;
        }
    }
    #endregion
    
    #region Member Variables
    private Vector3 _textPosition;
    private float _charWidth = 10.0f;
    private float _charHeight;
    private int _maxLength = 10000;
	
	
	private int addFrame;
	
	private float gapTime;
	
    [SerializeField] private string TextFrame = string.Empty;
    [SerializeField] private string TextProgress = string.Empty;
    [SerializeField] private string TextServerUrl = string.Empty;
	[SerializeField] private ArrayList TextList = new ArrayList();
	
	private int listCount;
	
    [SerializeField] private GUIStyle _style = new GUIStyle();
    #endregion
    
    #region Start and Update
    private void Start()
    {
        _style.normal.textColor = Color.green;
       
	    if(SystemInfo.deviceType == DeviceType.Desktop)
		{
		    _style.fontSize = 15;
		}
		else
		{
		    _style.fontSize = 18;
		}
	   
      
		DontDestroyOnLoad(this.gameObject);
    }
    
    private void Update()
    {
		addFrame++;
        gapTime += Time.deltaTime;
		
		// At a steady 60 frames per second, about 60 frames pass before this fires, and TextFrame
		// reads "FPS : 60 Server : ...". The reset to zero drops any time beyond one second.
		if(gapTime>=1.0f)
	    {
		    TextFrame = "FPS : "+ addFrame.ToString() + " Server : " + TextServerUrl;
	        gapTime = 0;
	        addFrame = 0;
		}
		
    }
    #endregion
    
    #region Text Add.Remove
    public void AddText(string msg)
    {
	    // ClearList never resets this counter, so it keeps counting every message added since
	    // startup.
	    listCount += 1;
		TextList.Add(">> " + msg);
    }
    #endregion
    
    #region TextProgress
    public void SetProgressText(string msg)
    {
        TextProgress = msg;
    }
    #endregion
	
    #region TextServerUrl
    public void SetServerBasedURL(string msg)
    {
        TextServerUrl = msg;
    }
    #endregion
    
    #region List Remove
    public void ClearList()
    {
        TextList.Clear();
    }
    #endregion
}
