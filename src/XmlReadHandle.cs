using System;
using System.IO;
using System.Security;
using Mono.Xml;
/// <summary>
/// Xml读取帮助类
/// </summary>
public static class XmlReadHandle
{
	/// <summary>
	/// 读取Xml文件
	/// </summary>
	/// <param name="path">文件路径.</param>
	public static SecurityElement ReadFile( string path )
	{
		// A missing file returns null, the same as a parse failure, so callers cannot tell the two
		// apart.
		if( File.Exists( path ) == true )
		{
			string text = BaseHelper.TrimBom2Utf8(File.ReadAllBytes (path));//因为没BOM头，编码识别出来是GB2312
			return XmlReadHandle.ReadString(text);
		}
		
		return null;
	}
	/// <summary>
	/// 读取Xml文本
	/// </summary>
	/// <param name="text">Xml文本.</param>
	public static SecurityElement ReadString( string text )
	{
		SecurityElement xml = null;
		try
		{
			SecurityParser sp = new SecurityParser();
			sp.LoadXml( text );
			xml = sp.ToXml();
		}
		catch( Exception )
		{
			xml = null;
		}
		
		return xml;
	}
	/// <summary>
	/// 读取Xml字节数组
	/// </summary>
	/// <param name="bytes">> Xml字节数组.</param>
	public static SecurityElement ReadBytes( byte[] bytes )
	{
		return XmlReadHandle.ReadString (BaseHelper.TrimBom2Utf8 (bytes));
	}
	/// <summary>
	/// 获取<see cref="SecurityElement"/>中的属性根据属性名称
	/// </summary>
	/// <param name="node">节点元素.</param>
	/// <param name="name">属性名称.</param>
	public static string GetAttribute( this SecurityElement node , string name )
	{
		// Never returns null; both a null node and a missing attribute give an empty string.
		if( node == null )
		{
			return string.Empty;
		}
		string s = node.Attribute( name );
		if( s != null )
		{
			return s;
		}
		
		return string.Empty;
	}
	/// <summary>
	/// 查找<see cref="SecurityElement"/>中指定名字的子节点
	/// </summary>
	/// <param name="node">节点元素.</param>
	/// <param name="name">子节点名称.</param>
	public static SecurityElement FindChildByName( this SecurityElement node , string name )
	{
		// Unlike GetAttribute, this does not check for null, so a null node throws
		// NullReferenceException.
		return node.SearchForChildByTag( name );
	}
}
