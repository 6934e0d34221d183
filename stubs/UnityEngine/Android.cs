// Stand-in for the Android device behind Unity's AndroidJavaClass/AndroidJavaObject: it answers the Java
// calls the game makes (android.os.Environment, UnityPlayer.currentActivity and its package manager,
// the game's Java plugin). Storage is a folder under the persistent data path; the package name and
// version code are fixed. As a sign-in and billing stand-in it never signs in and never sells: login
// answers LoginResultFail and onShowPay answers PayFail by SendMessage to _ROOT/_MANAGER/_SDK_MANAGER.
using System;

namespace UnityEngine
{
	public static class AndroidDevice
	{
		public const string PackageName = "com.game.client";
		public const int VersionCode = 1;
		public const string CallbackObject = "_ROOT/_MANAGER/_SDK_MANAGER";
		/// <summary>What login and onShowPay answer: the device never signs in and never sells.</summary>
		public const string LoginAnswer = "LoginResultFail", PayAnswer = "PayFail";
		public const string StorageState = "mounted";
		public static string ExternalStorage { get { return System.IO.Path.Combine(Application.persistentDataPath, "sdcard"); } }

		internal static object Call(string className, string method, object[] args)
		{
			switch (className + "." + method)
			{
				case "com.unity3d.player.UnityPlayer.getPackageName": return PackageName;
				case "com.unity3d.player.UnityPlayer.getPackageManager": return new AndroidJavaObject("android.content.pm.PackageManager");
				case "android.content.pm.PackageManager.getPackageInfo": return new AndroidJavaObject("android.content.pm.PackageInfo");
				case "android.os.Environment.getExternalStorageState": return StorageState;
				case "android.os.Environment.getExternalStorageDirectory": return new AndroidJavaObject("java.io.File");
				case "java.io.File.getPath": return ExternalStorage;
				case "com.unity3d.player.UnityPlayer.login": Answer(LoginAnswer, "login refused by the device stand-in"); return null;
				case "com.unity3d.player.UnityPlayer.onShowPay": Answer(PayAnswer, args.Length > 1 ? args[1] + "" : ""); return null;
			}
			// A call not matched above is only logged and gives null, where Unity invokes the Java
			// method and throws when that method does not exist.
			Debug.Log("Android: " + className + "." + method + "(" + string.Join(", ", Array.ConvertAll(args, a => a + "")) + ")");
			return null;
		}

		static void Answer(string method, string param)
		{
			GameObject go = GameObject.Find(CallbackObject);
			if (go != null) go.SendMessage(method, param, SendMessageOptions.DontRequireReceiver);
		}

		internal static object Field(string className, string field)
		{
			if (className == "com.unity3d.player.UnityPlayer" && field == "currentActivity") return new AndroidJavaObject("com.unity3d.player.UnityPlayer");
			if (className == "android.content.pm.PackageInfo" && field == "versionCode") return VersionCode;
			// A field not matched above gives null in this stub, unlike Unity, which throws when
			// the Java field does not exist.
			return null;
		}
	}

	public class AndroidJavaObject : IDisposable
	{
		protected readonly string className;
		/// <summary>
		/// The constructor only keeps the class name and ignores args, while Unity's creates the
		/// Java object with those arguments and throws when the class is not found.
		/// </summary>
		public AndroidJavaObject(string className, params object[] args) { this.className = className; }
		public void Call(string methodName, params object[] args) { AndroidDevice.Call(className, methodName, args); }
		public T Call<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(className, methodName, args); }
		public void CallStatic(string methodName, params object[] args) { AndroidDevice.Call(className, methodName, args); }
		public T CallStatic<T>(string methodName, params object[] args) { return (T)AndroidDevice.Call(className, methodName, args); }
		public T Get<T>(string fieldName) { return (T)AndroidDevice.Field(className, fieldName); }
		public T GetStatic<T>(string fieldName) { return (T)AndroidDevice.Field(className, fieldName); }
		/// <summary>
		/// Dispose does nothing here, while Unity's releases the Java reference the object holds.
		/// </summary>
		public void Dispose() { }
	}

	public class AndroidJavaClass : AndroidJavaObject
	{
		public AndroidJavaClass(string className) : base(className) { }
	}
}

namespace Mono.Xml
{
	using System.Security;
	using System.Collections.Generic;
	using System.IO;
	using System.Xml;

	/// <summary>Stand-in for the Mono runtime's SecurityParser: XML text to a SecurityElement tree.</summary>
	public class SecurityParser
	{
		SecurityElement root;

		public void LoadXml(string xml)
		{
			Stack<SecurityElement> stack = new Stack<SecurityElement>();
			root = null;
			using (XmlReader r = XmlReader.Create(new StringReader(xml), new XmlReaderSettings { DtdProcessing = DtdProcessing.Ignore, IgnoreComments = true }))
			{
				while (r.Read())
				{
					if (r.NodeType == XmlNodeType.Element)
					{
						SecurityElement e = new SecurityElement(r.Name);
						bool empty = r.IsEmptyElement;
						if (r.MoveToFirstAttribute())
						{
							do e.AddAttribute(r.Name, SecurityElement.Escape(r.Value)); while (r.MoveToNextAttribute());
							r.MoveToElement();
						}
						if (stack.Count > 0) stack.Peek().AddChild(e); else root = e;
						if (!empty) stack.Push(e);
					}
					else if (r.NodeType == XmlNodeType.EndElement) stack.Pop();
					else if ((r.NodeType == XmlNodeType.Text || r.NodeType == XmlNodeType.CDATA) && stack.Count > 0)
						stack.Peek().Text = SecurityElement.Escape((stack.Peek().Text ?? "") + r.Value);
				}
			}
			if (root == null) throw new XmlException("no root element");
		}

		public SecurityElement ToXml() { return root; }
	}
}
