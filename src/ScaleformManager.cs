using UnityEngine;
using System.Text.RegularExpressions;

class ScaleformManager
{
    const int InvalidFingerID = -1;

    int myMovieCount = 0;
    bool myResetPending = false;
    int myFrameCount = -1;
    int currentFingerID = InvalidFingerID;
    ScaleformManager()
    { }

    static ScaleformManager instance = null;
    static private ScaleformManager Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new ScaleformManager();
            }
            return instance;
        }
    }

    void ApplicationPauseImpl(bool pause)
    {
        Debug.Log("Pause: " + pause);
        if (!pause)
        {
            Debug.Log("Reset queued");
            myResetPending = true;
        }

        // Pausing or resuming drops the tracked finger without sending a mouse up, so a touch held
        // across a pause is not followed.
        currentFingerID = InvalidFingerID;
    }

    // No update on creation? We'll work around this by polling Time.frameCount
    void UpdateImpl()
    {
        int frameCount = Time.frameCount;
        if (myFrameCount != frameCount)
        {
            if (myResetPending)
            {
                myResetPending = false;
                Debug.Log("Reset");
            }

            HandleTouchEvent();
        }
        // Recorded after handling, so extra Update calls in the same frame do nothing. The first
        // call after a pause or creation still runs, because the stored frame differs or is -1.
        myFrameCount = Time.frameCount;
    }

    bool HandleTouchEvent()
    {
        // One finger at a time is mapped to the mouse.
        if (currentFingerID != InvalidFingerID)
        {
            // Check existing touch events first to prevent removing the target
            foreach (Touch t in Input.touches)
            {
                if (t.fingerId == currentFingerID)
                {
                    if (t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled)
                    {
                        ScaleformAPI.scaleformMouseUp(t.position.x, t.position.y, 0);
                        currentFingerID = InvalidFingerID;
                    }
                    else if (t.phase == TouchPhase.Moved)
                    {
                        ScaleformAPI.scaleformMouseMove(t.position.x, t.position.y);
                    }

                    // A Stationary phase sends nothing but keeps tracking until the touch ends, is
                    // cancelled or vanishes.
                    return true;
                }
            }

            // We thought we were tracking that touch, but Unity can't find it.
            // This can happen on various platforms at different times, so safeguard against lost touch infos.
            currentFingerID = InvalidFingerID;
        }

        // Check whether there are new touch down events
        foreach (Touch t in Input.touches)
        {
            // Only the first new touch in the list becomes the mouse; others that began in the
            // same frame are ignored.
            if (t.phase == TouchPhase.Began)
            {
                ScaleformAPI.scaleformMouseDown(t.position.x, t.position.y, 0);
                currentFingerID = t.fingerId;
                return true;
            }
        }

        return false;
    }

    bool CreateMovieImpl(uint movieID)
    {
        if (myMovieCount == 0)
        {
            if (Regex.IsMatch(SystemInfo.graphicsDeviceVersion, "opengl", RegexOptions.IgnoreCase))
            {
                // Not currently supported
                bool enableAMP = false;
                if (!ScaleformAPI.scaleformInitialise(enableAMP))
                {
                    Debug.LogError("Failed to initialise Scaleform");
                    return false;
                }
            }
            else
            {
                Debug.LogError("Scaleform plugin can only run in OpenGL mode");
                return false;
            }
        }

        bool movieCreated = ScaleformAPI.scaleformCreateMovie(movieID);
        if (movieCreated)
        {
            // Counted only on success, so a failed first create leaves the count at 0 and the next
            // call tries initialisation again.
            ++myMovieCount;
        }
        return movieCreated;
    }

    void DestroyMovieImpl(uint movieID)
    {
        ScaleformAPI.scaleformDestroyMovie(movieID);
        // Only the last created movie shuts the runtime down; a movie whose creation failed
        // neither counts nor shuts down a runtime that was not initialised.
        if (myMovieCount > 0 && --myMovieCount == 0)
        {
            // Destroying Scaleform if last movie is destroyed - needs to be reinitialised to create new movies!
            ScaleformAPI.scaleformShutdown();
            // Clearing the instance makes the next CreateMovie start from a count of 0 and
            // initialise the runtime again.
            instance = null;
        }
    }

    // NOTE: There have been issues with Monobehaviours calling scaleform (bug in Unity?),
    //       hence the static wrappers around a private instance.
    public static void CreateMovie(uint movieID)
    {
        Instance.CreateMovieImpl(movieID);
    }

    public static void DestroyMovie(uint movieID)
    {
        Instance.DestroyMovieImpl(movieID);
    }

    public static void Update()
    {
        Instance.UpdateImpl();
    }

    public static void ApplicationPause(bool pause)
    {
        Instance.ApplicationPauseImpl(pause);
    }
}
