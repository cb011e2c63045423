// Stand-in for Photon PUN's PhotonView: RPCs reach the [PunRPC] methods of this view's scripts when the targets include the local player, the only one in its room.
using System.Reflection;
using UnityEngine;

public class PhotonView : Photon.MonoBehaviour
{
    public int instantiationId;

    public int viewID { get; set; }

    public void RPC(string methodName, PhotonTargets target, params object[] parameters)
    {
        if (!PhotonNetwork.connected)
        {
            Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!");
            return;
        }
        if (PhotonNetwork.room == null)
        {
            Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
            return;
        }
        // The other players' copies would run Others; there are no other players.
        if (target == PhotonTargets.All)
        {
            ExecuteRpc(methodName, parameters ?? new object[0]);
        }
    }

    /// <summary>As PUN: every [PunRPC] method of that name whose parameters take the arguments, on every script of the object.</summary>
    private void ExecuteRpc(string methodName, object[] parameters)
    {
        int receivers = 0;
        foreach (UnityEngine.MonoBehaviour behaviour in GetComponents<UnityEngine.MonoBehaviour>())
        {
            foreach (MethodInfo method in behaviour.GetType().GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance))
            {
                if (method.Name == methodName && method.IsDefined(typeof(PunRPC), true) && TakesArguments(method.GetParameters(), parameters))
                {
                    receivers++;
                    method.Invoke(behaviour, parameters);
                }
            }
        }
        if (receivers == 0)
        {
            Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + parameters.Length);
        }
    }

    private static bool TakesArguments(ParameterInfo[] declared, object[] parameters)
    {
        if (declared.Length != parameters.Length)
        {
            return false;
        }
        for (int i = 0; i < declared.Length; i++)
        {
            if (parameters[i] != null && !declared[i].ParameterType.IsInstanceOfType(parameters[i]))
            {
                return false;
            }
        }
        return true;
    }
}
