using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// Singleton under its MT name: the one component of its type, found or made on first ask.
    /// </summary>
    public class MTSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
    }
}
