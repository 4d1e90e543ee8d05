/*
 * Drives one native Scaleform movie from a camera component. Awake takes an ID from a static
 * counter and has ScaleformManager create the movie. Start then loads the serialized TextAsset or
 * file name, unless a public Load call already ran. Each frame, Update drains queued movie
 * messages into the callback, and OnPostRender resends the viewport when it changed, then advances
 * and renders the movie. OnDestroy unloads and destroys it. After native calls, Unity's cached GL
 * state is invalidated.
 */
using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// A helper class to work with Scaleform swfs containing textures of different compression methods for Unity3D
/// </summary>
[RequireComponent(typeof(Camera))]
public class ScaleformMovie : MonoBehaviour
{
	#region Structures

	/// <summary>
	/// Snapshot of what was last sent to the native viewport call. OnPostRender compares a fresh
	/// snapshot against it so SetViewportImpl runs only when something changed.
	/// </summary>
	private struct ScaleformMovieViewport
	{
        public int screenWidth;
        public int screenHeight;
        public Rect viewport;
        public ScreenOrientation orientation;

		public bool Equals(ScaleformMovieViewport other)
		{
			if (
                screenWidth == other.screenWidth  &&
                screenHeight == other.screenHeight &&
                viewport == other.viewport &&
                orientation == other.orientation
                )
			{
                return true;
			}
			return false;
		}
	}

	#endregion Structures

    #region Attributes

    /// <summary>
    /// Set movieFileName to an SWF filename or movieTextAsset to an SWF TextAsset. One of those fields may be left
    /// empty (without any assigned values) - in that case one must call LoadData or LoadFile method manually from
    /// a class inheriting this one.
    /// </summary>
	[SerializeField]
    [HideInInspector]
    private TextAsset movieTextAsset = null;

    [SerializeField]
    [HideInInspector]
    private string movieFileName = string.Empty;

    /// <summary>
    /// These fields are responsible of movie scaling mode (share with Flash's scale property).
    /// </summary>
    [SerializeField]
    [HideInInspector]
    private ScaleformScaleMode scaleMode = ScaleformScaleMode.ShowAll;


    /// <summary>
    /// True until Start or any public Load call runs. Once it is false, Start loads nothing and the
    /// editor setters load at once instead of just recording the source.
    /// </summary>
    private bool autoLoad = true;

    /// <summary>
    /// While null, Update leaves queued movie messages unread.
    /// </summary>
    private ScaleformAPI.CallBack myCallBack;

    private bool isMovieLoaded = false;
    private uint movieID;

    private ScaleformMovieViewport viewport;

    /// <summary>
    /// Shared by every instance and by LoadBuffer's generated names. If the first movie's Awake
    /// takes 1 and it then calls LoadBuffer, the name uses 2 and the next movie gets 3.
    /// </summary>
    static uint uniqueID = 0;

    #endregion

    /// <summary>
    /// Loads an SWF file from the guven filename.
    /// </summary>
    /// <returns>
    /// Returns true if the file was loaded without errors; returns false in other case.
    /// </returns>
    public bool LoadFile(string fname)
    {
        // Cleared first so Start will not later load the serialized source over this one.
        this.autoLoad = false;
        bool ret = false;

        if (fname != null && fname != string.Empty)
        {
            bool success = ScaleformAPI.scaleformLoadMovie(movieID, fname);
            if (success)
            {
                // The file becomes the recorded source and the asset is dropped, so MovieSource
                // reports the file.
                this.movieTextAsset = null;
                this.movieFileName = fname;
                isMovieLoaded = true;
                // Applies the scale mode and the stored viewport again to the newly loaded movie.
                UpdateMovieParameters();
                ret = true;
            }

            GL.InvalidateState();
        }
            
        return(ret);
    }

    /// <summary>
    /// Loads a movie from a TextAsset.
    /// </summary>
    /// <returns>
    /// Returns true if the asset was loaded without errors; returns false if an invalid textAsset
    /// was passed or some other errors occured.
    /// </returns>
    public bool LoadAsset(TextAsset textAsset)
    {
        this.autoLoad = false;
        bool ret = false;

        if (textAsset != null)
        {
            string fileName = textAsset.name;

            ret = LoadBuffer(textAsset.bytes , fileName);
            // LoadBuffer clears the source; the loaded asset is the movie's source.
            if (ret)
            {
                this.movieTextAsset = textAsset;
            }
        }

        return(ret);
    }


    /// <summary>
    /// Loads a movie from a byte[].
    /// </summary>
    public bool LoadBuffer(byte[] buffer)
    {
        this.autoLoad = false;
        bool ret = false;

        if (buffer != null)
        {
            // Each call takes its name from the shared counter, so two buffers get different names
            // within a run.
            string fileName = "*?LoadBuffer_" + GenerateUniqueID().ToString();

            ret = LoadBuffer(buffer, fileName);
        }

        return(ret);
    }


    /// <summary>
    /// Sets up individual movie callback delegate.
    /// </summary>
    public ScaleformAPI.CallBack CallbackDelegate
    {
        set
        {
            myCallBack = value;
        }
    }

    #region ExternalInterface access

    /// <summary>
    /// ActionScript invocation method. The result value will be set if no errors occur.
    /// </summary>
    public bool InvokeAS(string route, ref object result, object[] args)
    {
        ScaleformAPI.ScaleformValue rval = new ScaleformAPI.ScaleformValue();

        ScaleformAPI.ScaleformValue[] sv = new ScaleformAPI.ScaleformValue[args.Length];

        for (int i = 0; i < args.Length; i++)
        {
            Type type = args[i].GetType();

            // Matching is exact: a double 1.5 or a long matches none of the three types and is
            // sent by the last branch as INT 0.
            if (type == ScaleformAPI.iType)
            {
                sv[i].type = (int)ScaleformAPI.ScaleformTypes.INT;
                sv[i].i = (int)args[i];
            }

            if (type == ScaleformAPI.fType)
            {
                sv[i].type = (int)ScaleformAPI.ScaleformTypes.FLOAT;
                // The f setter stores the float's bits in i, the slot native reads for both.
                sv[i].f = (float)args[i];
            }

            if (type == ScaleformAPI.sType)
            {
                sv[i].type = (int)ScaleformAPI.ScaleformTypes.STRING;

                // A null string is sent as empty, which is a lone zero byte.
                string hostString = (string)args[i] ?? string.Empty;

                System.Text.Encoding encoding = System.Text.Encoding.UTF8;

                int length = encoding.GetByteCount(hostString);

                // UTF-8 bytes plus a terminating zero. "é" encodes to 2 bytes, so the buffer holds
                // 3.
                byte[] mngString = new byte[(length + 1)];

                int encodedBytes = encoding.GetBytes(hostString, 0, hostString.Length, mngString, 0);
                mngString[encodedBytes] = 0;

                // Unmanaged copy whose pointer goes into the value; it is freed after the native
                // call returns.
                IntPtr inPtr = Marshal.AllocHGlobal((encodedBytes + 1));

                Marshal.Copy(mngString, 0, inPtr, (encodedBytes + 1));

                sv[i].s = inPtr;
            }

            if ((type != ScaleformAPI.iType) && (type != ScaleformAPI.fType) && (type != ScaleformAPI.sType))
            {
                sv[i].type = (int)ScaleformAPI.ScaleformTypes.INT;
                sv[i].i = 0;
            }
        }

        int structSize = Marshal.SizeOf(typeof(ScaleformAPI.ScaleformValue));

        // One block holding args.Length structs back to back, each structSize bytes, read by
        // scaleformInvoke through args and argc.
        IntPtr pnt = Marshal.AllocHGlobal(structSize * args.Length);
        IntPtr ptr = pnt;

        for (int i = 0; i < args.Length; ++i)
        {
            Marshal.StructureToPtr(sv[i], ptr, false);
            ptr = new IntPtr(ptr.ToInt64() + structSize);
        }

        bool retval = ScaleformAPI.scaleformInvoke(movieID, route, ref rval, pnt, args.Length);
        Marshal.FreeHGlobal(pnt);

        // Frees each string buffer, found again by checking the argument's type.
        for (int i = 0; i < args.Length; ++i)
        {
            Type type = args[i].GetType();

            if (type == ScaleformAPI.sType)
            {
                Marshal.FreeHGlobal(sv[i].s);
            }
        }

        // Converts the native result by its type tag. A string is copied out as ANSI and its
        // native memory released with FreeCoTaskMem. An unknown tag yields a boxed int 0.
        switch (rval.type)
        {
            case (int)ScaleformAPI.ScaleformTypes.INT:
                result = rval.i;
                break;

            case (int)ScaleformAPI.ScaleformTypes.FLOAT:
                result = rval.f;
                break;

            case (int)ScaleformAPI.ScaleformTypes.STRING:
                result = Marshal.PtrToStringAnsi(rval.s);
                Marshal.FreeCoTaskMem(rval.s);
                break;

            default:
                result = 0;
                break;
        }

        GL.InvalidateState();
        return retval;
    }
    #endregion

    /// <summary>
    /// Property for scale mode set.
    /// </summary>
    public ScaleformScaleMode ScaleMode
    {
        get
        {
            return(this.scaleMode);
        }
        // The value is always stored but pushed to native only when a movie is loaded. Otherwise
        // UpdateMovieParameters applies it at the next successful load.
        set
        {
            this.scaleMode = value;
            if (isMovieLoaded)
            {
                ScaleformAPI.scaleformSetScaleMode(movieID, (int)this.scaleMode);
                GL.InvalidateState();
            }
        }
    }

    /// <summary>
    /// Unloads the movie. The scene remains blank.
    /// </summary>
    public void Unload()
    {
        // Also clears both source fields, so MovieSource returns null; autoLoad is left as it is.
        ScaleformAPI.scaleformUnloadMovie( movieID );
        
        isMovieLoaded = false;

        this.movieTextAsset = null;
        this.movieFileName = string.Empty;

        GL.InvalidateState();
    }

    public object MovieSource
    {
        // The asset wins over the file name. The result is a TextAsset, a string or null.
        get
        {
            if (this.movieTextAsset != null)
            {
                return(this.movieTextAsset);
            }
            else if (this.movieFileName != null && this.movieFileName != string.Empty)
            {
                return(this.movieFileName);
            }
            return(null);
        }
    }

	void Start()
	{
        // Runs only when no Load call happened before Start. A failed load here leaves no movie
        // loaded and reports nothing.
        if (autoLoad == true)
        {
            autoLoad = false;

            if (this.movieTextAsset != null)
            {
                LoadAsset(this.movieTextAsset);
            }
            else if (this.movieFileName != null && this.movieFileName != string.Empty)
            {
                LoadFile(this.movieFileName);
            }
        }
	}
	
    void Update()
    {
        ScaleformManager.Update();

        if (myCallBack != null)
        {
            string command;
            string args;

            // Drains every message queued for this movie before the frame goes on.
            while (ScaleformAPI.scaleformPeekMessage(movieID, out command, out args))
            {
                myCallBack(command, args);
            }
        }
        GL.InvalidateState();
    }

    void Awake()
    {
        movieID = GenerateUniqueID();

        ScaleformManager.CreateMovie(movieID);

        // Seeds a full-screen portrait viewport, which UpdateMovieParameters sends to native at
        // the first load.
        viewport.screenWidth = Screen.width;
        viewport.screenHeight = Screen.height;
        viewport.viewport = new Rect(0, 0, viewport.screenWidth, viewport.screenHeight);
        viewport.orientation = ScreenOrientation.Portrait;

        GL.InvalidateState();
    }

	void OnApplicationPause(bool pause)
	{
        ScaleformManager.ApplicationPause(pause);
    }

    void OnPostRender()
    {
        ScaleformMovieViewport newVp;
        
        Rect pr = GetComponent<Camera>().pixelRect;

        // Only on a 1024×768 screen is the rect replaced: width 1024, height 650, x 0, y = (768 −
        // 650) × 0.75 = 88.5.
        if (Screen.width == 1024 && Screen.height == 768) {
            pr.width = Screen.width;
            pr.height = 650f;
            pr.x = 0f;
            pr.y = (Screen.height - pr.height) * 0.75f;
        }
        newVp.screenWidth = Screen.width;
        newVp.screenHeight = Screen.height;
        newVp.viewport = pr;
        newVp.orientation = Screen.orientation;

        // A changed screen size, camera rect or orientation resends the viewport before rendering.
        if (!viewport.Equals(newVp))
        {
            SetViewportImpl(newVp);
        }

        // Time.deltaTime is scaled, so while Time.timeScale is 0 the movie advances by 0.
        ScaleformAPI.scaleformMovieAdvanceAndRender(movieID, Time.deltaTime);

        GL.InvalidateState();
    }

    void OnDestroy()
    {
        // Unload runs before DestroyMovie, so the movie is unloaded before ScaleformManager
        // destroys it.
        Unload();

        ScaleformManager.DestroyMovie(movieID);

        GL.InvalidateState();
    }

    static uint GenerateUniqueID()
    {
        // Pre-increment, so the first ID handed out is 1.
        return(++uniqueID);
    }

    void UpdateMovieParameters()
    {
        ScaleformAPI.scaleformSetScaleMode(movieID, (int)scaleMode);
        SetViewportImpl(viewport);
    }

    void SetViewportImpl(ScaleformMovieViewport viewport)
    {
        int orientation;
		// Any orientation without its own case falls to default and is sent as Portrait.
		switch (viewport.orientation)
		{                
            default:
			case ScreenOrientation.Portrait:
                orientation = (int)ScaleformAPI.ScaleformOrientation.Portrait;
                break;

            case ScreenOrientation.PortraitUpsideDown:
                orientation = (int)ScaleformAPI.ScaleformOrientation.PortraitUpsideDown;
                break;

            case ScreenOrientation.LandscapeLeft:
                orientation = (int)ScaleformAPI.ScaleformOrientation.LandscapeLeft;
                break;

            case ScreenOrientation.LandscapeRight:
                orientation = (int)ScaleformAPI.ScaleformOrientation.LandscapeRight;
                break;
		}

        // Rect values are cast to int, dropping fractions: the 88.5 offset above is sent as 88.
        ScaleformAPI.scaleformSetViewport(movieID, viewport.screenWidth, viewport.screenHeight, (int)viewport.viewport.x, (int)viewport.viewport.y, (int)viewport.viewport.width, (int)viewport.viewport.height, orientation);
        this.viewport = viewport;
	}

	bool LoadBuffer(byte[] buffer, string fname)
	{        
        bool success = ScaleformAPI.scaleformLoadMovieFromBuffer(movieID, fname, buffer, buffer.Length);

        bool ret = false;
        if (success)
        {
            // Both source fields are cleared on success; LoadAsset sets the asset back afterwards.
            this.movieTextAsset = null;
            this.movieFileName = string.Empty;

            isMovieLoaded = true;

            UpdateMovieParameters();

            ret = true;
        }

        GL.InvalidateState();

        return(ret);
    }

    /// <summary>
    /// Method that can be called from the editor (inspector).
    /// This method takes into account the "autoLoad" state.
    /// </summary>
    public void LoadAsset_FromEditor(TextAsset textAsset)
    {
        // Before Start, the asset is only recorded and the file name cleared so that Start loads
        // it. Afterwards, a different asset is loaded at once.
        if (autoLoad == true)
        {
            this.movieTextAsset = textAsset;
            this.movieFileName = string.Empty;
        }
        else
        {
            if (this.movieTextAsset != textAsset)
            {
                LoadAsset(textAsset);
            }
        }
    }

    /// <summary>
    /// Method that can be called from the editor (inspector).
    /// This method takes into account the "autoLoad" state.
    /// </summary>
    public void LoadFile_FromEditor(string fileName)
    {
        // Same as LoadAsset_FromEditor, but for a file name.
        if (autoLoad == true)
        {
            this.movieFileName = fileName;
            this.movieTextAsset = null;
        }
        else
        {
            if (this.movieFileName != fileName)
            {
                LoadFile(fileName);
            }
        }
    }
}
