// Stand-in for Photon PUN's Photon.MonoBehaviour and Photon.PunBehaviour: a MonoBehaviour with its PhotonView at hand.
namespace Photon
{
    public class MonoBehaviour : UnityEngine.MonoBehaviour
    {
        private PhotonView m_PhotonViewCache;

        /// <summary>The PhotonView on this object, looked up again once destroyed.</summary>
        public PhotonView photonView
        {
            get
            {
                if (m_PhotonViewCache == null)
                {
                    m_PhotonViewCache = GetComponent<PhotonView>();
                }
                return m_PhotonViewCache;
            }
        }
    }

    /// <summary>PUN's base for scripts that take its callbacks; they are sent by name, so it adds nothing.</summary>
    public class PunBehaviour : MonoBehaviour
    {
    }
}
