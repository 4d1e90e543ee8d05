using UnityEngine;
using System;
using System.Runtime.InteropServices;

/// <summary>
/// 
/// This is a helper class that is used to perform all necessary calls to the native part of Scaleform plugin for Unity.
/// 
/// Remember to call CreateMovie before calling any other functions in this class.
/// 
/// </summary>
public static class ScaleformAPI
{
    /// <summary>
    /// Native library name; the plugin has to be shipped for each target platform under this name.
    /// </summary>
    private const string __importName = "scaleformplugin";

    #region Scaleform initialisation and release

    /// <summary>
    /// Initialises the native Scaleform plugin.
    /// </summary>
    [DllImport(__importName)]
    internal static extern bool scaleformInitialise(bool enableAMP);

    /// <summary>
    /// Shuts the native Scaleform plugin down.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformShutdown();

    /// <summary>
    /// Reset OpenGl context and reload all loaded movies.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformResetContext();

    /// <summary>
    /// Enable static callbacks usage - global callback will be called every time any Flash movie will call back
    /// to an application. For old Unity iPhone use it should be set to "false".
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformSetCallbackEnable(bool enable);
    #endregion

    #region Input dispatching

    /// <summary>
    /// Dispatches a mouse move event. The mouse coordinates must be specified in [0.0 .. 1.0] range.
    /// 
    /// Returns 0 if the mouse is not inside of a shape of the movie (use this information to enable/disable
    /// visibility of click-through camera, for example).
    /// </summary>
    [DllImport(__importName)]
    internal static extern int scaleformMouseMove(float x, float y);

    /// <summary>
    /// Dispatches a mouse down event. The mouse coordinates must be specified in [0.0 .. 1.0] range.
    /// The button parameter must be 0 - for the left button, 1 - for the right button and 2 - for the middle
    /// button.
    /// 
    /// Returns 0 if the mouse is not inside of a shape of the movie (use this information to enable/disable
    /// visibility of click-through camera, for example).
    /// </summary>
    [DllImport(__importName)]
    internal static extern int scaleformMouseDown(float x, float y, int button);
    [DllImport(__importName)]
    internal static extern int scaleformMouseUp(float x, float y, int button);

    #endregion

    #region Movie controls

    /// <summary>
    /// Allocates a new movie under the specified ID.
    /// </summary>
    [DllImport(__importName)]
    internal static extern bool scaleformCreateMovie(uint movieID);

    /// <summary>
    /// Destroys a movie with the specified ID.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformDestroyMovie(uint movieID);

    /// <summary>
    /// Loads a movie with the specified ID from a file.  filename is relative to ContentPath 
    /// of the ImageLibrary, so it may not be an absolute one.
    /// </summary>
    [DllImport(__importName)]
    internal static extern bool scaleformLoadMovie(uint movieID, string swfName);

    /// <summary>
    /// Loads a movie with the specified ID from a memory buffer. The filename parameter is 
    /// used by GFx to initialize a base URL of all other files loaded by this movie, it 
    /// also may be used for logging (for example, in error messages).
    /// </summary>
    [DllImport(__importName)]
    internal static extern bool scaleformLoadMovieFromBuffer(uint movieID, string filename, [In, MarshalAs(UnmanagedType.LPArray)] byte[] buffer, int bufferSize);


    /// <summary>
    /// Unloads an an existing movie with the specified ID.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformUnloadMovie(uint movieID);

    /// <summary>
    /// Routes timer callings to the existing movie with the specified ID. (deltaTime) must contain delta of time in seconds.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformMovieAdvanceAndRender(uint movieID, float deltaTime);
    #endregion

    #region Callbacks

    /// <summary>
    /// The native side keeps the delegate passed in, so the caller must hold a reference to it to
    /// stop it being garbage-collected.
    /// </summary>
    public delegate void CallBack(string pcommand, string args);

    /// <summary>
    /// Sets up an individual movie callback delegate.
    /// </summary>
    [DllImport(__importName)]
    internal static extern void scaleformSetCallbackDelegate(uint movieID, CallBack cb);
    #endregion

    #region ExternalInterface

    public enum ScaleformTypes { STRING, INT, FLOAT }

    /// <summary>
    /// Mirrors the native value layout: the type, the string pointer, then int and float sharing
    /// one slot, each at its natural alignment (offsets 0, 4 and 8 with 4-byte pointers, 0, 8 and
    /// 16 with 8-byte ones); f reads and writes the bits of i.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ScaleformValue
    {
        public int type;
        public IntPtr s;
        public int i;
        public float f
        {
            get { return BitConverter.Int32BitsToSingle(i); }
            set { i = BitConverter.SingleToInt32Bits(value); }
        }
    }

    /// <summary>
    /// Invokes AS function for the movie and route name lo - see test_scaleform#docs/ExternalInterface for full route name
    /// </summary>
    [DllImport(__importName)]
    internal static extern bool scaleformInvoke(uint movieID, string route, ref ScaleformValue result, IntPtr args, int argc);

    public static System.Type iType = typeof(int);
    public static System.Type fType = typeof(float);
    public static System.Type sType = typeof(string);

    #endregion

    #region Peeking

    /// <summary>
    /// One shared 512-byte buffer for all movies; peeking is not thread-safe, and the command and
    /// its args together are expected to fit in it.
    /// </summary>
    static byte[] m_message = new byte[512];

    [DllImport(__importName)]
    private static extern bool scaleformPeekMessage(uint movieID, int messageLen, [Out, MarshalAs(UnmanagedType.LPArray)] byte[] message, out int commandLen, out int argsLen);

    internal static bool scaleformPeekMessage(uint movieID, out string command, out string args)
    {
        int commandLen = 0;
        int argsLen = 0;

        bool result = scaleformPeekMessage(movieID, m_message.Length, m_message, out commandLen, out argsLen);
        if (result)
        {
            System.Text.Encoding encoding = System.Text.Encoding.UTF8;

            // The native side writes the command bytes followed directly by the args bytes; for
            // example, a commandLen of 4 means args start at byte 4.
            command = encoding.GetString(m_message, 0, commandLen);
            args = encoding.GetString(m_message, commandLen, argsLen);
        }
        else
        {
            // Both outputs are null when there is no message waiting, which ends the caller's
            // polling loop.
            command = args = null;
        }

        return(result);
    }
    #endregion

    #region misc

    public enum ScaleformOrientation
    {
        Unknown = 0,
        Portrait = 1,
        PortraitUpsideDown = 2,
        LandscapeLeft = 3,
        LandscapeRight = 4
    };

    [DllImport(__importName)]
    internal static extern void scaleformSetScaleMode(uint movieID, int scaleMode);

    [DllImport(__importName)]
    internal static extern int scaleformGetScaleMode(uint movieID);

    [DllImport(__importName)]
    internal static extern void scaleformSetViewport(uint movieID, int bw, int bh, int x, int y, int w, int h, int orientation);

    [DllImport(__importName)]
    internal static extern void scaleformAdvanceFrame();
    #endregion

}
