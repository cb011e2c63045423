using System;
using AssetBundles;
using UnityEngine;

public class DeviceLODManager : MonoBehaviour
{
    public static DeviceQuality Quality;

    public bool m_Debug = false;
    public float m_DebugFrequency;

    public int m_DebugWidth;
    public int m_DebugHeight;
    
    public int m_DebugCoreCount;
    public int m_DebugMemorySize;

    private DeviceQualitySettings m_Settings;



    #region Monobehaviour Functions

    private void Awake()
    {
        FlowManager.Register(OnFlowEvent);
    }

    void OnFlowEvent(FlowEvent flowEvent)
    {
        if (flowEvent == FlowEvent.OnDoneLoadingInitialBundles)
        {
            
            // Quality starts at High, which stays in place if the settings asset fails to load.
            Quality = DeviceQuality.High;
            
            // Indexed by DeviceQuality; High is index 0 and gets 400, so lower quality means a
            // lower shader LOD.
            int[] shaderLOD = { 400, 300, 200, 100, 0 };

            int maxShaderLOD = shaderLOD[0];

            //load the settings file
            m_Settings = (DeviceQualitySettings)AssetBundleDatabase.Instance.Get("quality_settings", "Assets/Resources/InitialPayload/DeviceQualitySettings.asset");

            if (m_Settings != null)
            {
                //first try and match the device with one already registered
                int modelIndex = m_Settings.androidModels.IndexOf(SystemInfo.deviceModel);
                // A device model listed in the settings uses its stored quality instead of being
                // benchmarked.
                if (modelIndex != -1)
                {
                    Quality = m_Settings.androidQualitySettings[modelIndex];
                }
                else
                {
                    //or manually rank the device
                    RankDevice();
                }
                
				// Resolution is only lowered when the settings asset has loaded.
				SetScreenDownRes();
            }
            
			maxShaderLOD = shaderLOD[(int)Quality];

            //set the quality settings on unity - there are 3 built in quality settings - low, med & high           
            QualitySettings.SetQualityLevel((int)Quality);

            //disable any PBR rendering by setting the proper shader LOD
            Shader.globalMaximumLOD = maxShaderLOD;
        }
    }
    #endregion



    #region Business Functions
    //use scores to rank the device based on the main factors of its hardware using predefined standards and return its quality rank
    private void RankDevice()
    {
        //start at high and perform a series of tests lowering the score as we go
        int score = 0;
        
        //get the CPU frequency to see if the cpu is up to standard
        float freq = SystemInfo.processorFrequency / 1000.0f;
        
        //get the screen resolution
        int megapixels = (int)(Screen.width * Screen.height / 1000000.0f);
        
        //get the number of cores in the device
        int numCores = SystemInfo.processorCount;
        int systemMemory = SystemInfo.systemMemorySize;

        //take the lowest of megapixels or threshold megapixels
        if (megapixels > 2) megapixels = 2;
        // Larger screens push the score toward lower quality; 2 or more megapixels add 2.
        score += megapixels;

        //now chekc the cores
        if (numCores > m_Settings.targetCPUCores)
        {
            numCores = m_Settings.targetCPUCores;
        }

        //test to see how good the hardware is !
        float cpuPower = freq * (1.0f + Mathf.Log((float)numCores));
        float cpuStandardConfiguration = (1.0f + Mathf.Log((float)m_Settings.targetCPUCores)) * m_Settings.targetCPUFrequency;
        float cpuRatio = cpuPower / cpuStandardConfiguration;

        //if the ratio is pretty high it roughly means other device qualities are ok, thus score stays high
        if (cpuRatio > 0.8f)
        {
            // At a ratio of 1.0 this subtracts 2, so a 2-megapixel screen on a target device ends
            // at 0, which is High.
            score = Mathf.Max(0, score - (int)(2 * cpuRatio));
        }//otherwise we might as well downsize the quality straight down to low
        else
        {
            // A CPU at 80 percent of target or less goes straight to Low, whatever the screen.
            score = 2;
        }

        //the RAM below a certain threshold is definitive, we can't get better
        if (systemMemory <= m_Settings.RAMThreshold && score == 0)
        {
            // Low RAM keeps a device from reaching High, capping it at Medium.
            ++score;
        }

        if (score > 2)
        {
            score = 2;
        }

        // fit to the range
        Quality = (DeviceQuality)score;
    }
    
    private void SetScreenDownRes()
    {
    	if( Quality == DeviceQuality.Low )
    	{
    		// On a 1920 by 1080 screen this gives 1280 by 720, in fullscreen.
    		int width = Screen.width * 2 / 3;
    		int height = Screen.height * 2 / 3;
    		Screen.SetResolution (width, height, true);
    	}
    }
    #endregion
}
