/*
 * A singleton that reports connectivity and tracks the connection type. Connectivity comes from
 * TimeManager's IsConnectActive, not from Unity's reachability, and IsConnectivityWithFailedNotice
 * also opens the network error box when offline. UpdateConnectType maps
 * Application.internetReachability to Wifi, CarrierData or Unknow and fires ConnectTypeChange only
 * when the mapped value differs from the stored one.
 */
using UnityEngine;

public class NetworkStatus : QuabeRex.Singleton<NetworkStatus>
{
    public static string ConnectivityChange = "NetworkStatusConnectivityChange";
    public static string ConnectTypeChange = "NetworkStatusConnectTypeChange";

    /// <summary>
    /// Starts as Unknow, so the first UpdateConnectType on a reachable device raises
    /// ConnectTypeChange.
    /// </summary>
    private NetworkStatusConnectType _currNetConnType = NetworkStatusConnectType.Unknow;

    public bool IsConnectivity
    {
        get
        {
            return TimeManager.Instance.IsConnectActive;
        }
    }

    public bool IsConnectivityWithFailedNotice()
    {
        if (IsConnectivity)
        {
            return true;
        } else
        {
            // NetworkDisconnectivityBox shows this key with its disconnected title, tip and button
            // texts.
            PopupPanelManager.Current.ShowNetworkDisconnectivityBox(NetworkDisconnectivityBox.NETWORK_ERROR);
            return false;
        }
    }

    public NetworkStatusConnectType ConnectType
    {
        get
        {
            return _currNetConnType;
        }
    }

    public void UpdateConnectType()
    {
        NetworkStatusConnectType status = NetworkStatusConnectType.Unknow;
        // LAN reachability counts as Wifi; NotReachable keeps Unknow.
        if (Application.internetReachability == NetworkReachability.ReachableViaLocalAreaNetwork)
        {
            status = NetworkStatusConnectType.Wifi;
        }else if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
        {
            status = NetworkStatusConnectType.CarrierData;
        }

        if(status != _currNetConnType)
        {
            _currNetConnType = status;
            QuabeRex.EventManager.ExecuteEvent(ConnectTypeChange);
        }
    }
}
