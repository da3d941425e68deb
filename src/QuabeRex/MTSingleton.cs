using UnityEngine;

namespace QuabeRex
{
    /// <summary>
    /// The older name of Singleton: the one component of its type, found or made on first ask.
    /// </summary>
    public class MTSingleton<T> : Singleton<T> where T : MonoBehaviour
    {
    }
}
