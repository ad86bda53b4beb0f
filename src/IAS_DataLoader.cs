/*
 * Builds Google Analytics collect URLs for event and exception hits and hands each finished URL to
 * IAS_Manager.Instance.ProcessRequest. IAS_Analytics reads the device and app fields once in its
 * constructor, and both logging methods reuse them, so IAS_Manager.Instance must exist before an
 * IAS_Analytics is created. IAS_Grouping is a separate serializable holder pairing a screen ID
 * with a list of slot ID strings.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
#pragma warning disable 0162

[System.Serializable]
public class IAS_Grouping
{
    public int ScreenID { get; set; }
    /// <summary>
    /// Starts as an empty list, so callers can add slot IDs without creating it first.
    /// </summary>
    private List<string> _SlotIDs = new List<string>();
    public List<string> SlotIDs
    {
        get { return _SlotIDs; }
        set { _SlotIDs = value; }
    }
}
#pragma warning restore 0162

// Handles Google analytics requests
public class IAS_Analytics
{
    private string screenResolution;
    private string clientID;
    private string propertyID;
    private string bundleID;
    private string appVersion;
    private string systemLanguage;
    /// <summary>
    /// All fields are captured here once, so a later resolution change is not reflected in sr.
    /// </summary>
    public IAS_Analytics()
    {
        // For a 1920 by 1080 screen this gives "1920x1080".
        screenResolution = Screen.width + "x" + Screen.height;
        clientID = string.Empty;
        propertyID = WWW.EscapeURL("UA-00000000-0");
        bundleID = WWW.EscapeURL(IAS_Manager.Instance.BundleID);
        appVersion = WWW.EscapeURL(IAS_Manager.Instance.AppVersion);
        // Lowercased enum name, so SystemLanguage.English becomes "english".
        systemLanguage = Application.systemLanguage.ToString().ToLower();
    }

    /// <summary>
    /// Category, action and label are URL-escaped before being appended. value is sent as the
    /// event value.
    /// </summary>
    public void LogEvent(string category, string action, string label = null, int value = 0)
    {
        category = WWW.EscapeURL(category);
        action = WWW.EscapeURL(action);
        label = WWW.EscapeURL(label);

        string Content = string.Empty;
        Content += "http://www.google-analytics.com/collect?v=1";
        Content += "&ul=" + systemLanguage;
        // The hit type selects which parameters apply: ec, ea, el and ev carry category, action,
        // label and value.
        Content += "&t=event";
        Content += "&sr=" + screenResolution;
        Content += "&an=" + bundleID;
        Content += "&tid=" + propertyID;
        Content += "&aid=" + bundleID;
        Content += "&cid=" + clientID;
        Content += "&_u=.sB";
        Content += "&av=" + appVersion;
        Content += "&_v=ma1b3";
        Content += "&ec=" + category;
        Content += "&ea=" + action;
        Content += "&ev=" + value;
        Content += "&el=" + label;
        Content += "&qt=2500";
        Content += "&z=185";

        IAS_Manager.Instance.ProcessRequest(Content);
    }

    /// <summary>
    /// fatal sets exf to 1 for a fatal exception and 0 otherwise.
    /// </summary>
    public void LogError(string description, bool fatal = false)
    {
        description = WWW.EscapeURL(description);

        string Content = string.Empty;
        Content += "http://www.google-analytics.com/collect?v=1";
        Content += "&ul=" + systemLanguage;
        // Exception hits use exd and exf instead of the event parameters.
        Content += "&t=exception";
        Content += "&sr=" + screenResolution;
        Content += "&an=" + bundleID;
        Content += "&tid=" + propertyID;
        Content += "&aid=" + bundleID;
        Content += "&cid=" + clientID;
        Content += "&_u=.sB";
        Content += "&av=" + appVersion;
        Content += "&_v=ma1b3";
        Content += "&exd=" + (description);
        // With fatal true the URL ends in exf=1, otherwise exf=0.
        Content += "&exf=" + (fatal ? 1 : 0);
        Content += "&qt=2500";
        Content += "&z=185";

        IAS_Manager.Instance.ProcessRequest(Content);
    }
}
