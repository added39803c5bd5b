/*
 * Loads the splash image from StreamingAssets at Start and shows it in m_Splash. The serialized
 * fallback sprite is used instead when the path is empty or WWW reports an error. The load runs as
 * a coroutine.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using MinoLix.FilePathMgr;

//////////////////////////////////////////////////////////////////////////
//Splash图片加载类
//////////////////////////////////////////////////////////////////////////
public class SplashLoad : MonoBehaviour
{
	[SerializeField]	//Splash的图片 引擎中的显示位置
	Image m_Splash;
	[SerializeField]	//Splash的图片 本地对象
	Sprite m_SpriteSplash;

	void Start ()
	{
		LoadTexture ();
	}

	// Update is called once per frame
	void Update ()
	{
		
	}

	//加载图片 加载模式为异步加载方式
	void LoadTexture ()
	{
		FilePathManager.Init ();
		string intPath = FilePathManager.GetStreamingAssetPath ("Textures/Splash/splash.png");
		StartCoroutine (WWWLoadFile (intPath));
	}

	//WWW的方式异步加载
	IEnumerator WWWLoadFile (string path)
	{
		if (!string.IsNullOrEmpty (path)) {
			path = string.Format ("file://{0}", path);
			WWW file = new WWW (path);
			yield return file;
			if (string.IsNullOrEmpty (file.error)) {
				// The new sprite covers the whole loaded texture, with its pivot at the centre.
				m_Splash.sprite = Sprite.Create (file.texture, new Rect (0, 0, file.texture.width, file.texture.height), new Vector2 (0.5f, 0.5f));
			} else {
				m_Splash.sprite = m_SpriteSplash;
				Debug.Log ("图片加载ERROR! 所以加载了默认图");
			}
		} else {
			m_Splash.sprite = m_SpriteSplash;
			Debug.Log ("图片路径不存在! 所以加载了默认图");
		}
	}
}
