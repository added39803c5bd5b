/*
 * Plays the serialized sprites on m_Loading2Img as a looping loading animation, showing one frame
 * every 0.15 seconds until the coroutine is stopped.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class WaiteFor : MonoBehaviour
{
	[SerializeField]
	Sprite[] m_Loading2;	//底部加载动画
	[SerializeField]
	Image m_Loading2Img;	//底部加载动画的图片

	// Use this for initialization
	void Start ()
	{
		StartCoroutine (Loading2 ());
	}

	void Update ()
	{
		
	}

	//底部加载动画翻页
	IEnumerator Loading2 ()
	{
		// With no frames, the coroutine ends at once and the image is left unchanged.
		if (m_Loading2 == null || m_Loading2.Length == 0) {
			yield break;
		}
		while (true) {
			for (int i = 0; i < m_Loading2.Length; i++) {
				// Setting overrideSprite leaves the Image's own sprite field untouched.
				m_Loading2Img.overrideSprite = m_Loading2 [i];
				yield return new WaitForSeconds (0.15f);
			}
		}
	}
}
