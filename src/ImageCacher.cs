using UnityEngine;
using System.Collections;
using System.Linq;
using UnityEngine.UI;
using System.Security.Cryptography;
using System.Text;

public class ImageCacher : MonoBehaviour
{

	private bool UPDATE_WHEN_CACHED;
	private string URL = string.Empty;
	private string MD5_FILE_NAME = string.Empty;

	/// <summary>
	/// Lowercase hex MD5 of the UTF-8 bytes, always 32 characters, used as the cache file name.
	/// </summary>
	public static string GetMd5Hash(string input)
	{
		MD5CryptoServiceProvider md5Hasher = new MD5CryptoServiceProvider();
		byte[] data = Encoding.UTF8.GetBytes(input);

		data = md5Hasher.ComputeHash(data);

		StringBuilder sBuilder = new StringBuilder();

		foreach (byte item in data)
		{
			sBuilder.Append(item.ToString("x2").ToLower());
		}

		return sBuilder.ToString();

	}

	/// <summary>
	/// A null or empty URL is ignored and the previous state kept. The cache is tried first, and a
	/// download follows on a miss or when UpdateWhenCached is set. Loads of an earlier URL still
	/// running are stopped, so they neither show nor cache their image under this URL's name.
	/// </summary>
	public void SetURL(string URL, bool UpdateWhenCached)
	{
		if (URL == null || URL.Length == 0)
		{
			Debug.Log("URL NOT VALID");
			return;
		}

		StopAllCoroutines();
		this.URL = URL;
		MD5_FILE_NAME = GetMd5Hash(URL) + ".png";
		UPDATE_WHEN_CACHED = UpdateWhenCached;

		TryToLoadFromCache();
	}

	private void TryToDownLoadFromURL()
	{
		Debug.Log("TRY TO DOWNLOAD IMAGE");
		if (URL == null || URL.Length == 0)
		{
			Debug.Log("URL INVALID");
			return;
		}

		// Coroutines cannot start on an inactive object, so loading is skipped silently.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		WWW request = new WWW(URL);
		StartCoroutine(DownloadImageStuff(request));
	}

	private void TryToLoadFromCache()
	{
		if (MD5_FILE_NAME == null || MD5_FILE_NAME.Length == 0)
		{
			Debug.Log("FILENAME INVALID");
			return;
		}

		// Coroutines cannot start on an inactive object, so loading is skipped silently.
		if (!gameObject.activeInHierarchy)
		{
			return;
		}

		string localURL = Application.persistentDataPath + "/" + MD5_FILE_NAME;
		// A missing cache file makes the request fail, which falls through to a download.
		WWW request = new WWW("file://" + localURL);
		StartCoroutine(GetImageFromCacheStuff(request));
	}

	private IEnumerator DownloadImageStuff(WWW request)
	{
		yield return request;
		try
		{
			if(request.error != null)
			{
				Debug.Log("DOWNLOAD IMAGE FAILED");
				yield break;
			}
			else
			{
				Debug.Log("APPLY IMAGE FROM DOWNLOADING");
				
				// Each read of request.texture makes a new texture, so it is read once.
				Texture2D texture = request.texture;
				GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0f, 0f, texture.width, texture.height), new Vector2(0.5f,0.5f));

				try
				{
					// Save the texture into the cache file
					byte[] bytes = GetComponent<Image>().sprite.texture.EncodeToPNG();

					string localURL = Application.persistentDataPath + "/" + MD5_FILE_NAME;
					System.IO.File.WriteAllBytes(localURL, bytes);
				}
				catch
				{
					yield break;
				}
			}

		}
		catch
		{
			yield break;
		}

	}

	private IEnumerator GetImageFromCacheStuff(WWW request)
	{
		yield return request;


		try
		{

			if (request.error != null)
			{
				TryToDownLoadFromURL();

				yield break;
			}
			else
			{
				Debug.Log("APPLY IMAGE FROM GETTING IN CACHE");

				Texture2D texture = request.texture;
				GetComponent<Image>().sprite = Sprite.Create(texture, new Rect(0, 0, texture.width, texture.height), new Vector2(0.5f, 0.5f));
				// The cached image shows at once, then the download replaces it and rewrites the
				// cache file.
				if (UPDATE_WHEN_CACHED)
				{
					TryToDownLoadFromURL();
				}
			}
		}
		catch
		{
			yield break;
		}
	}

	private void OnDestroy()
	{
		StopAllCoroutines();
	}
}
