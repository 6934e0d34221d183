/*
 * Plays full-screen movies through a single instance set in Awake. The Lua path allows one movie
 * at a time and fires a Lua event when it is done; the logo path shows the loading UI and fires a
 * C# event instead.
 */
using UnityEngine;
using System.Collections;

public class MovieManager : MonoBehaviour
{
    private static MovieManager instance = null;
    public static MovieManager Ins
    {
        get { return MovieManager.instance; }
    }

    private void Awake()
    {
        MovieManager.instance = this;
    }

    private string currentMovieFile;

    private void PlayMovieNow(string filename, bool cancelEnable)
    {
        // Hidden gives no controls; CancelOnInput lets a touch stop the movie.
        FullScreenMovieControlMode controlMode = FullScreenMovieControlMode.Hidden;
        if (cancelEnable)
            controlMode = FullScreenMovieControlMode.CancelOnInput;

        Handheld.PlayFullScreenMovie(filename, Color.black, controlMode);
    }

    private IEnumerator _PlayTask(string filename, string luaEvent, bool cancelEnable)
    {
        PlayMovieNow(filename, cancelEnable);
        // The coroutine continues at the end of the frame that started playback, then clears the
        // busy marker and notifies Lua.
        yield return new WaitForEndOfFrame();

        currentMovieFile = string.Empty;
        LuaFunSet.FireEvent(luaEvent, null);

        yield return null;
    }

    /// <summary>
    /// Returns false without playing while currentMovieFile is set. It is set here before the
    /// coroutine starts and cleared only by _PlayTask.
    /// </summary>
    private bool _PlayMovie(string filename, string luaEvent, bool cancelEnable)
    {
        //防止同时有播放视频的调用，前视频没有播放完成，后一个视频的时机就过了
        if (false == string.IsNullOrEmpty(currentMovieFile))
        {
            return false;
        }

        currentMovieFile = filename;
        StartCoroutine(_PlayTask(filename, luaEvent, cancelEnable));

        return true;
    }

    public static bool LuaPlayMovie(string filename, string luaEvent, bool cancelEnable)
    {
        // Needs Awake to have run first, since Ins is null until then.
        return Ins._PlayMovie(filename, luaEvent, cancelEnable);
    }

    public void PlayCompanyLogoMovie(string filename, string cSharpEvent)
    {
        StartCoroutine(_PlayCompanyLogoMovieTask(filename, cSharpEvent));
    }

    /// <summary>
    /// Does not set currentMovieFile, so it is not blocked by, and does not block, Lua movie calls.
    /// </summary>
    private IEnumerator _PlayCompanyLogoMovieTask(string filename, string cSharpEvent)
    {
        PlayMovieNow(filename, false);
        yield return new WaitForEndOfFrame();

        UIHelper.PresentLoadingUI();
        yield return new WaitForSeconds(0.1f);

        Eventer.Fire(cSharpEvent);

        yield break;
    }
}
