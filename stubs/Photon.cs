// Stand-in for the Photon networking library (PUN): the game server is not rebuilt. This is an
// in-process room: an RPC to Others runs the named [PunRPC] method on every other copy of the same view
// (same viewID) in this process; AllViaServer runs it on the sender's copy too. As in the library, a
// method runs only when its parameter types are those of the values sent.
using System;
using System.Linq;
using System.Reflection;
using UnityEngine;

namespace Photon
{
    public class PunBehaviour : MonoBehaviour
    {
        public PhotonView photonView => GetComponent<PhotonView>();
    }
}

[AttributeUsage(AttributeTargets.Method)]
public class PunRPC : Attribute { }

public enum PhotonTargets { Others, AllViaServer }

public static class PhotonNetwork
{
    public static bool isMasterClient;
}

public class PhotonView : MonoBehaviour
{
    public int viewID;
    public bool isMine;

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        foreach (var view in Engine.All.Select(g => g.GetComponent<PhotonView>()).Where(v => v && v.viewID == viewID).ToList())
        {
            if (view == this && target == PhotonTargets.Others || !view.gameObject.activeInHierarchy)
            {
                continue;
            }
            foreach (var script in view.gameObject.GetComponentsInChildren<MonoBehaviour>().Where(s => s.gameObject == view.gameObject))
            {
                var method = script.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
                if (method != null && method.IsDefined(typeof(PunRPC)) && method.GetParameters().Select(p => p.ParameterType).SequenceEqual(parameters.Select(a => a.GetType())))
                {
                    Engine.Send(script, methodName, parameters);
                }
            }
        }
    }
}
