/*
 * Wraps the GCM push plugin as a scene singleton. Start initializes the plugin, installs the
 * error, message, registration, unregistration and deleted-message callbacks, and then registers
 * with SENDER_IDS. Incoming messages and registration ids are forwarded to the OnMessage and
 * OnRegister events, and the other callbacks log and show a toast. The remaining methods pass
 * straight through to the plugin.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class GCMPushNotification : MonoBehaviour
{
    private static GCMPushNotification sInstance = null;
    public static GCMPushNotification Instance { get { return sInstance; } }
    public string[] SENDER_IDS = { "YOUR_GCM_SENDER_ID" };
    private string _textGCM = string.Empty;
    /// <summary>
    /// Both events start with an empty handler, so raising them needs no null check.
    /// </summary>
    public event Action<string> OnRegister = delegate { };
    public event Action<Dictionary<string, object>> OnMessage = delegate { };
	
    private void Awake()
    {
        sInstance = this;
    }

    private void Start()
    {
        GCM.Initialize();
        
        GCM.SetErrorCallback((errorId) =>
        {
            Debug.Log("Error!!! " + errorId);
            GCM.ShowToast("Error!!!");
            _textGCM = "Error: " + errorId;
        });
        
        GCM.SetMessageCallback((table) =>
        {
            OnMessage(table);
        });

        GCM.SetRegisteredCallback((registrationId) =>
        {
            OnRegister(registrationId);
        });

        GCM.SetUnregisteredCallback((registrationId) =>
        {
            Debug.Log("Unregistered!!! " + registrationId);
            GCM.ShowToast("Unregistered!!!");
            _textGCM = "Unregister: " + registrationId;
        });

        GCM.SetDeleteMessagesCallback((total) =>
        {
            Debug.Log("DeleteMessages!!! " + total);
            GCM.ShowToast("DeleteMessaged!!!");
            _textGCM = "DeleteMessages: " + total;
        });
        
        // Registration comes after the callbacks are installed, so the registered callback is
        // already in place when it fires.
        RegisterToGCM();
    }
    
    public void RegisterToGCM()
    {
        GCM.Register(SENDER_IDS);
    }

    public void UnregisterFromGCM()
    {
        GCM.Unregister();
    }
    
    public bool IsRegistered()
    {
        return GCM.IsRegistered();
    }

    public string GetRegistrationId()
    {
        return GCM.GetRegistrationId();
    }

    public bool IsRegisteredOnServer()
    {
        return GCM.IsRegisteredOnServer();
    }
	
    public long GetLifeSpanOnServer()
    {
        return GCM.GetRegisterOnServerLifespan();
    }
}
