/*
 * If the running platform is in the list, swaps the shader of this renderer's material at wake.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlatformConditionalShader : MonoBehaviour {

    public List<RuntimePlatform> targetPlatform;
    public Shader targetShader;


	void Awake () {
		if(targetPlatform.Contains(Application.platform)){
            GetComponent<Renderer>().material.shader = targetShader;
        }
	}
}
