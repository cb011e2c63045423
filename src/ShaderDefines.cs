using UnityEngine;

using HfxGraphics.Utils;

public static class ShaderDefines
{
    public static void DefineKeywords()
    {
        // Keyword is global, so it affects every shader using it; in builds it is explicitly
        // turned off.
        if (Application.isEditor) { 
            // Enable on the editor so the FPS shading adjustments can take place
            Shader.EnableKeyword("SHADER_UNITY_EDITOR");
        } else { 
            Shader.DisableKeyword("SHADER_UNITY_EDITOR");     
        }
        
        // Initialize reference shader keywords based on currently enabled settings
        EnvironmentSpecularController.InitKeywords();
    }
    
}
