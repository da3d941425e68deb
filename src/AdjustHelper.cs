/*
 * Configures the Adjust attribution SDK as a single scene instance and maps game milestones to
 * Adjust event tokens. Awake chooses sandbox with verbose logging when GameManager reports cheat
 * mode, and production with error logging otherwise, then hands control to the base Awake. The
 * milestone methods build an event from a fixed token and send it straight away. GetIAPTrackInfo
 * sends nothing: it returns a purchase payload that combines the app token, Adjust's ad id, a
 * local timestamp and the device id from Tracker, stored under the parameter name that matches the
 * id's type.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using QuabeRex;
using QuabeRex.Utils;
using com.adjust.sdk;

public class AdjustHelper:Adjust
{
    static private AdjustHelper _adjustHelper = null;
    private int _lastLoginCheckTime = 0;

    public override void Awake()
    {
        // If an instance is already registered and this is a different one, this one destroys its
        // own GameObject and skips configuration, so only the first instance survives.
        if (null != _adjustHelper && _adjustHelper != this)
        {
            Destroy(gameObject);
            return;
        }

        _adjustHelper = this;
        // These fields are assigned before base.Awake, which runs last so that it sees the values
        // chosen here.
        startManually = false;
        appToken = "YOUR_ADJUST_APP_TOKEN";
        adjustAppSecretInfo = new AdjustAppSecretInfo(0, 0, 0, 0, 0);

        // The environment chosen here also decides the "environment" string that GetIAPTrackInfo
        // writes.
        if (GameManager.Instance.IsCheat)
        {
            logLevel = AdjustLogLevel.Verbose;
            environment = AdjustEnvironment.Sandbox;
		}
		else 
		{
            logLevel = AdjustLogLevel.Error;
            environment = AdjustEnvironment.Production;
        }
        base.Awake();
    }

    public void Login(int day)
    {
        string adId = string.Empty;
        // Only days 2, 7 and 14 have a token; any other day leaves adId empty and nothing is sent.
        if (day == 2)
        {
            adId = "vkh0bq";
        }
        else if (day == 7)
        {
            adId = "gt80vh";
        }
        else if (day == 14)
        {
            adId = "qrdg1h";
        }

        if (adId.Length > 0)
        {
            SendEvent(adId);
        }
    }

    public void FirstPassLevel(int level)
    {
        string adId = string.Empty;
        // Only levels 15 and 20 have a token; any other level sends nothing.
        if (level == 15)
        {
            adId = "6h3cl2";
        }
        else if (level == 20)
        {
            adId = "fakh4d";
        }

        if (adId.Length > 0)
        {
            SendEvent(adId);
        }     
    }

    public void PlayVideoAd()
    {
        string adId = "6typdm";
        SendEvent(adId);        
    }

    public void FirstLoginFacebookEvent()
    {
        string adId = "cs0n7u";
        SendEvent(adId);
    }

    /// <summary>
    /// Builds a server-side purchase record without sending it. Revenue is num divided by 100, so
    /// num 499 becomes 4.99.
    /// </summary>
    public Dictionary<string, object> GetIAPTrackInfo(int num, string currency)
    {
        string adId = "34kj7e";
        Dictionary<string, object> jObject = new Dictionary<string, object>();
        UpdateServerTrack(ref jObject);
        jObject.Add("event_token", adId);
        jObject.Add("revenue", num / 100f);
        jObject.Add("currency", currency);

		if (environment == AdjustEnvironment.Production) 
		{
            jObject.Add("environment", "production");
        }
        else
        {
            jObject.Add("environment", "sandbox");
        }

        return jObject;
    }

    /// <summary>
    /// Uses Add, so a dictionary that already holds any of these keys would throw; GetIAPTrackInfo
    /// always passes a fresh one. The "O" format writes the local time in round-trip ISO 8601 form,
    /// offset included.
    /// </summary>
    private void UpdateServerTrack(ref Dictionary<string, object> jObject)
    {        
        jObject.Add("app_token", appToken);
        jObject.Add("s2s", 1);
        jObject.Add("created_at", DateTime.Now.ToString("O"));
        jObject.Add("adid", getAdid());

        string key;
        string id;
        GetIdInfo(out key, out id);
        jObject.Add(key, id);        
    }

    /// <summary>
    /// Turns Tracker's id type into the parameter name. Any type not listed falls back to the enum
    /// member's own name as the key.
    /// </summary>
    private void GetIdInfo(out string key, out string id)
    {
        DeviceID trackId = Tracker.Instance.TrackId;
        id = trackId.id;
        switch (trackId.type)
        {
            case DeviceIDType.IDFA:
                key = "idfa";
                break;
            case DeviceIDType.IDFV:
                key = "idfv";
                break;
            case DeviceIDType.AAID:
                key = "gps_adid";
                break;
            default:
                key = trackId.type.ToString();
                break;
        }
    }

    private void SendEvent(string token)
    {
        AdjustEvent adjustEvent = new AdjustEvent(token);
        Adjust.trackEvent(adjustEvent);
    }
}
