/*
 * Appends every Unity log message to debug.log in the persistent data folder while the component
 * is enabled, registering the handler on enable and removing it on disable.
 */
using System.IO;
using UnityEngine;

public class FileLogger : MonoBehaviour
{
    private static FileLogger sInstance = null;
    public static FileLogger Instance { get { return sInstance; } }
    private bool _isLogging = false;
    /// <summary>
    /// Indexed by the LogType value, whose order is Error, Assert, Warning, Log, Exception; the
    /// labels are padded to equal width.
    /// </summary>
    private readonly string[] kLogTypes = new string[]
    {
        "ERROR    "
        , "ASSERT   "
        , "Warning  "
        , "Log      "
        , "Exception"
    };

    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
        OnEnable();
    }

    private void OnEnable()
    {
        // The flag keeps Start and OnEnable from registering the handler twice.
        if (_isLogging == false)
        {
            Application.RegisterLogCallback(HandleLog);
            _isLogging = true;
        }
    }

    private void OnDisable()
    {
        if (_isLogging == true)
        {
            Application.RegisterLogCallback(null);
            _isLogging = false;
        }
    }

    void HandleLog(string logString, string stackTrace, LogType type)
    {
        // The file is opened and closed for each message, and the stack trace is written only for
        // exceptions.
        StreamWriter writer = File.AppendText(GetLogFileName());
        writer.WriteLine(System.DateTime.Now.ToString("g") + "\t" + kLogTypes[(int)type] + "\t" + logString);

        if (type == LogType.Exception)
            writer.WriteLine(stackTrace);
        writer.Close();
    }
    
    private string GetLogFileName()
    {
        return Application.persistentDataPath + "/debug.log";
    }
}
