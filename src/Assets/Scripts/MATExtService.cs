/*
 * Starts and configures the MATSDK tracking binding from a single scene component. Awake claims a
 * static singleton slot and registers it in SingletonList. OnEnable then runs Init only on that
 * instance, which passes the inspector-set advertiser ID and conversion key, sets the package
 * name, turns on automatic in-app purchase measurement and measures a session. Each resume from
 * pause measures another session.
 */
using GameClient.Analytics;
using UnityEngine;

namespace Assets.Scripts
{
    public class MATExtService : MonoBehaviour, ISingleton
    {
        #region Public Interface

        /// <summary>
        /// Advertisers ID
        /// </summary>
        public string mATAdvertiserId = string.Empty;

        /// <summary>
        /// Conversion Key from Widget Manager
        /// </summary>
        public string mATConversionKey = string.Empty;

        #endregion
        #region Private Interface

        private static MATExtService s_Instance;

        private void Awake()
        {
            if (s_Instance == null)
            {
                s_Instance = this;

                SingletonList.Add(s_Instance);
            }
            else
            {
                Debug.LogError("Singleton " + GetType().Name + "already exists.");
                // Removes only this duplicate component; its OnDestroy then sees that it is not
                // the stored instance and leaves the registration alone.
                Destroy(this);
            }
        }

        public void Destroy()
        {
            SingletonList.Remove(s_Instance);

            s_Instance = null;
        }

        private void OnDestroy()
        {
            if (ReferenceEquals(s_Instance, this))
            {
                s_Instance.Destroy();
            }
        }

        private void OnEnable()
        {
            // OnEnable runs on every enable, so Init can run again for the same instance if it is
            // disabled and re-enabled.
            if (this != s_Instance)
            {
                return;
            }

            Init();
        }

        private void Init()
        {
            string packageId = Application.bundleIdentifier;

            MATSDK.MATBinding.Init(mATAdvertiserId, mATConversionKey);

            SetConfig();

            MATSDK.MATBinding.SetPackageName(packageId);
            MATSDK.MATBinding.AutomateIapEventMeasurement(true);
            MATSDK.MATBinding.MeasureSession();
        }

        private void SetConfig()
        {
            // Case-insensitive prefix test on the bundle identifier; a development build turns on
            // SDK debug mode and duplicate events, and any other identifier turns both off.
            bool isDev = Application.bundleIdentifier.StartsWith("com.valdemex.dev", System.StringComparison.OrdinalIgnoreCase);

            if (!isDev)
            {
                MATSDK.MATBinding.SetDebugMode(false);
                MATSDK.MATBinding.SetAllowDuplicates(false);
            }
            else
            {
                MATSDK.MATBinding.SetDebugMode(true);
                MATSDK.MATBinding.SetAllowDuplicates(true);
            }

            MATSDK.MATBinding.SetDelegate(true);
        }

        private void OnApplicationPause(bool pauseStatus)
        {
            if (!pauseStatus)
            {
                MATSDK.MATBinding.MeasureSession();
            }
        }

        #endregion // Private Interface
    }
}
