#if UNITY_EDITOR || DEBUG
#define MY_DEBUG
#endif

#if !MY_DEBUG
using System;
using System.Net.Sockets;
using System.IO.Compression;
using UnityEngine;

namespace FlyingWormConsole3
{
    public class ConsoleProRemoteServer : MonoBehaviour
    {
        public bool useNATPunch;
        public int port = 51000;

        public void Awake()
        {
            Debug.Log("Console Pro Remote Server is disabled in release mode, please use a Development build or define DEBUG to use it");
        }
    }
}
#endif
