using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// One HTTP request over WWW: a POST of wwwForm to url, or a GET without a form. SendRequest runs
/// it in a coroutine on a hidden "[HTTPRequest]" object and tells onStateChanged how it ended; it
/// can be sent again, e.g. to retry.
/// </summary>
public class HTTPRequest
{
    /// <summary>
    /// How a request ended: Finished with the server's answer, Error when the server answered with
    /// an error status, Timeout when no answer came (no network, no connection, timed out). The
    /// upper-case names are the same states under the spelling GiftView uses.
    /// </summary>
    public enum State
    {
        Finished,
        Error,
        Timeout,
        COMPLETED = Finished,
        ERROR = Error,
        REQUEST_FAILED = Timeout,
    }

    public string url;
    public WWWForm wwwForm;
    /// <summary>
    /// The body of the last answer.
    /// </summary>
    public string respondText;

    public event Action<State, HTTPRequest> onStateChanged;

    static Runner runner;

    public static HTTPRequest Create()
    {
        return new HTTPRequest();
    }

    public void SendRequest()
    {
        if (runner == null)
        {
            var go = new GameObject("[HTTPRequest]");
            UnityEngine.Object.DontDestroyOnLoad(go);
            runner = go.AddComponent<Runner>();
        }
        runner.StartCoroutine(Send());
    }

    IEnumerator Send()
    {
        WWW www = wwwForm != null ? new WWW(url, wwwForm) : new WWW(url);
        yield return www;

        respondText = www.text;
        State state;
        if (string.IsNullOrEmpty(www.error))
        {
            state = State.Finished;
        }
        else
        {
            // An error that starts with a status code, e.g. "500 Internal Server Error", is the
            // server's answer; anything else means no answer came.
            state = char.IsDigit(www.error[0]) ? State.Error : State.Timeout;
            Watchdog.LogWarning("HTTPRequest", url + "\t" + www.error);
        }
        if (onStateChanged != null)
        {
            onStateChanged(state, this);
        }
    }

    class Runner : MonoBehaviour
    {
    }
}
