using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Blurs a snapshot of the scene behind popups and freezes chosen effects.
/// </summary>
public class BlurController : MonoBehaviour {
    private static BlurController 		_instance;
	
    private BlurEffect 									_cachedBlur;
    
    //This field have to be added into the blurlist
    public GameObject[]              		ObjectToHide;
    
    private tk2dCamera          				_targetCamera;
    
    private Camera      								_targetUnityCamera;

    private bool														_lastViewPopup;
    
   	private tk2dCameraResolutionOverride.AutoScaleMode _cameraScaleMode;
    
    private List<MeshRenderer>	 				_meshListToUpdate = new List<MeshRenderer>();
    
    private RenderTexture _screenShot;
    
    public static BlurController Instance
    {
		get {return _instance;}
	}
    
    void Awake()
    {
        _instance = this;
        _cachedBlur = gameObject.GetComponent<BlurEffect>();
        _targetCamera = GetComponent<tk2dCamera>();
        _targetUnityCamera = GetComponent<Camera>();
        // Read once; later scale mode changes are not seen.
        _cameraScaleMode = _targetCamera.CurrentResolutionOverride.autoScaleMode;
        
        if(_cachedBlur == null)
        {
            _cachedBlur = gameObject.AddComponent<BlurEffect>();
            // The added effect gets its shader from this name, which must be included in the
            // build.
            _cachedBlur.blurShader = Shader.Find("Hidden/BlurEffectConeTap");
        }
        
        _cachedBlur.enabled = false;

		// An existing Blur component is turned off so only this blur draws.
		Blur oldBlur = gameObject.GetComponent<Blur>();
		if(oldBlur)
		{
			oldBlur.enabled = false;
		}
    }

	void OnDestroy()
	{
		_instance = null;
		ReleaseScreenShot();
	}

	private void ReleaseScreenShot()
	{
		if(_screenShot != null)
		{
			_screenShot.Release();
			Destroy(_screenShot);
			_screenShot = null;
		}
	}
    
    void Update()
    {
        //The controller only works with a blur effect.
        if(_cachedBlur == null)
        {
            return;
        }
        
       // Blur is used only when the current view is a popup and blurring is enabled.
       bool viewPopup =  ViewManager.Instance.CurrentView != null && ViewManager.Instance.CurrentView.Type == View.ViewTypes.Popup &&
			ViewManager.Instance.EnableBlur;
		
		// check if the state has changed
		if(viewPopup != _lastViewPopup)
		{
			// update it
			_lastViewPopup = viewPopup;

			if(viewPopup)
			{
				//The popup is active : the screenshot is assigned - the only things that mustn't be displayed are the popup's rectangle ones
				TakeScreenshotCamera();
				MassProcess(true);
			}
			else //otherwise just hide it
			{
				// we remove the mesh when on another view
				for (int i = 0; i < _meshListToUpdate.Count; ++i)
				{
					_meshListToUpdate[i].enabled = false;
				}
				MassProcess(false);
			}
		}
    }
    
    public void AddMaterial(MeshRenderer mat)
    {
        _meshListToUpdate.Add(mat);
    }
    
    public void RemoveMaterial(MeshRenderer mat)
    {
        _meshListToUpdate.Remove(mat);
    }
    
    public void TakeScreenshotCamera()
    {
		//We take the right aspect ratio given the camera settings in addition to the screen ratio (takes it from the matte camera)
        Vector2 screen = GetCameraScale();
        // The previous snapshot is released before a new render texture is made for this popup.
        ReleaseScreenShot();
        RenderTexture screenShot = new RenderTexture((int)screen.x, (int)screen.y, 0);
        _screenShot = screenShot;
        _targetUnityCamera.targetTexture = screenShot;
        // The blur is on only for this one render, so the live camera stays sharp.
        _cachedBlur.enabled = true;
        _targetUnityCamera.Render();
        _cachedBlur.enabled = false;
        _targetUnityCamera.targetTexture = null;

		//We replace every material that is inside the _meshListToUpdate with this screenshot
        foreach(MeshRenderer mesh in _meshListToUpdate)
        {
            Material material = null;
            
            //SetActive doesn;t update the meshrenderer in time so we test if the materials list is null.            
			if(mesh.materials != null && mesh.materials.Length> 0)
            {
				material = mesh.materials[0];
            }
   
			else
			{
				material = mesh.material;
			}
            
            //Activation of the meshrenderer in time: it's asynchronous with SetActive.
            mesh.enabled = true;
            
            if(material != null)
			{
				// Each listed mesh shows the blurred snapshot as its main texture.
				material.SetTexture("_MainTex", screenShot);
			}
        }
    }

	public Vector3 GetCameraScale()
	{
		float val = _targetCamera.NativeResolution.y;
		float valx = _targetCamera.NativeResolution.x;
		// Matches the screen aspect on the free axis. Example: native height 960 on a 1920x1080
		// screen gives width about 1707.
		if (_cameraScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitHeight)
		{
			valx = val * ((float)Screen.width / (float)Screen.height);
		}
		else if (_cameraScaleMode == tk2dCameraResolutionOverride.AutoScaleMode.FitWidth)
		{
			val = valx * ((float)Screen.height / (float)Screen.width);
		}
		
		return new Vector3(valx, val, 1f);
	}
    
    //When an animation mustn't pe drawn on the blurred map (i.e.: only the sprites and not the particles or materials)
    //the particles must be added to the ObjectToHide list.
    //The funcitons do the computing to switch between hide/show
    public void MassProcess(bool on)
    {
        int i;
        if(ObjectToHide != null && ObjectToHide.Length > 0)
        {
            for(i = 0; i < ObjectToHide.Length; ++i)
            {
                ParticleSystem[] particles = ObjectToHide[i].GetComponentsInChildren<ParticleSystem>();
                Animator[] animators = ObjectToHide[i].GetComponentsInChildren<Animator>();
            
                if(particles != null)
                {
                    if(!on)
                    {
                        for(int p = 0; p < particles.Length; ++p)
                        {
                            if(particles[p].isPaused)
							{
                                particles[p].Play();
							}
                        }
                    }
                    else
                    {
                        for(int p = 0; p < particles.Length; ++p)
                        {
                            if(particles[p].isPlaying)
							{
                                particles[p].Pause();
							}
                        }
                    }
                }
            
                if(animators != null)
                {
                    if(!on)
                    {
                        for(int a = 0; a < animators.Length; ++a)
                        {
                            animators[a].speed = 1f;
                        }
                    }
                    else
                    {
                        for(int a = 0; a < animators.Length; ++a)
                        {
                            animators[a].speed = 0f;
                        }
                    }
                }
            }
        }
    }
}
