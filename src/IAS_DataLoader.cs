using UnityEngine;
using System.Collections.Generic;
using System;
#pragma warning disable 0162

/// <summary>
/// ScreenID is a property, and Unity's serializer skips properties, so only the backing list is
/// eligible for serialization.
/// </summary>
[System.Serializable]
public class IAS_Grouping
{
    public int ScreenID { get; set; }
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
    private string SWH;
    private string DID;
    private string PID;
    private string BID;
    private string AVR;
    private string SLA;
    public IAS_Analytics()
    {
        // Captured once per instance, so a later rotation or resolution change is not reflected.
        SWH = Screen.width + "x" + Screen.height;
        DID = string.Empty;
        PID = WWW.EscapeURL("UA-00000000-0");
        BID = WWW.EscapeURL(IAS_Manager.Instance.BundleID);
        AVR = WWW.EscapeURL(IAS_Manager.Instance.AppVersion);
        SLA = Application.systemLanguage.ToString().ToLower();
    }

    /// <summary>
    /// Category, action and label are URL-escaped before being appended. V is sent as the event
    /// value.
    /// </summary>
    public void LogEvent(string C, string A, string L = null, int V = 0)
    {
        C = WWW.EscapeURL(C);
        A = WWW.EscapeURL(A);
        L = WWW.EscapeURL(L);

        string Content = string.Empty;
        Content += "http://www.google-analytics.com/collect?v=1";
        Content += "&ul=" + SLA;
        Content += "&t=event";
        Content += "&sr=" + SWH;
        // The bundle ID is sent as both app name and app ID.
        Content += "&an=" + BID;
        Content += "&tid=" + PID;
        Content += "&aid=" + BID;
        Content += "&cid=" + DID;
        Content += "&_u=.sB";
        Content += "&av=" + AVR;
        Content += "&_v=ma1b3";
        Content += "&ec=" + C;
        Content += "&ea=" + A;
        Content += "&ev=" + V;
        Content += "&el=" + L;
        Content += "&qt=2500";
        Content += "&z=185";

        IAS_Manager.Instance.ProcessRequest(Content);
    }

    /// <summary>
    /// F sets exf to 1 for a fatal exception and 0 otherwise.
    /// </summary>
    public void LogError(string D, bool F = false)
    {
        D = WWW.EscapeURL(D);

        string Content = string.Empty;
        Content += "http://www.google-analytics.com/collect?v=1";
        Content += "&ul=" + SLA;
        Content += "&t=exception";
        Content += "&sr=" + SWH;
        Content += "&an=" + BID;
        Content += "&tid=" + PID;
        Content += "&aid=" + BID;
        Content += "&cid=" + DID;
        Content += "&_u=.sB";
        Content += "&av=" + AVR;
        Content += "&_v=ma1b3";
        Content += "&exd=" + (D);
        Content += "&exf=" + (F ? 1 : 0);
        Content += "&qt=2500";
        Content += "&z=185";

        IAS_Manager.Instance.ProcessRequest(Content);
    }
}
