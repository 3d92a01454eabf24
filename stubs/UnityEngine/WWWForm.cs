// Stand-in for the Unity engine: the fields and files of a form posted by WWW.
using System.Collections.Generic;
using System.Net.Http;
using System.Text;

namespace UnityEngine
{
	public class WWWForm
	{
		List<KeyValuePair<string, string>> m_fields = new List<KeyValuePair<string, string>>();
		List<KeyValuePair<string, KeyValuePair<string, byte[]>>> m_files = new List<KeyValuePair<string, KeyValuePair<string, byte[]>>>();

		public void AddField(string fieldName, string value)
		{
			m_fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
		}

		public void AddField(string fieldName, int i)
		{
			AddField(fieldName, i.ToString());
		}

		/// <summary>
		/// Takes no MIME type, unlike Unity's AddBinaryData, so every file is posted as
		/// application/octet-stream. A null file name becomes the field name plus ".dat", as in
		/// Unity.
		/// </summary>
		public void AddBinaryData(string fieldName, byte[] contents, string fileName)
		{
			m_files.Add(new KeyValuePair<string, KeyValuePair<string, byte[]>>(fieldName, new KeyValuePair<string, byte[]>(fileName ?? fieldName + ".dat", contents ?? new byte[0])));
		}

		// As Unity: url-encoded unless the form holds files, then multipart.
		internal HttpContent ToContent()
		{
			if (m_files.Count == 0)
			{
				return new FormUrlEncodedContent(m_fields);
			}
			MultipartFormDataContent content = new MultipartFormDataContent();
			foreach (KeyValuePair<string, string> field in m_fields)
			{
				content.Add(new StringContent(field.Value, Encoding.UTF8), field.Key);
			}
			foreach (KeyValuePair<string, KeyValuePair<string, byte[]>> file in m_files)
			{
				ByteArrayContent bytes = new ByteArrayContent(file.Value.Value);
				bytes.Headers.ContentType = new System.Net.Http.Headers.MediaTypeHeaderValue("application/octet-stream");
				content.Add(bytes, file.Key, file.Value.Key);
			}
			return content;
		}
	}
}
