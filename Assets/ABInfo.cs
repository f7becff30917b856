/*
 * Pairs a name with a loaded AssetBundle and a reference count that starts at 1; Dispose unloads
 * the bundle and its loaded objects once, ignoring repeat calls.
 */
using UnityEngine;

public class ABInfo
{
	string m_Name;
	public int refCount;
	AssetBundle m_AssetBundle;
	bool m_Disposed;
	
	public ABInfo(string _name, AssetBundle bundle)
	{
		m_Name = _name;
		m_AssetBundle = bundle;
		refCount = 1;
	}
	
	public string name
	{
		get {
			return m_Name;
		}
	}
	
	public AssetBundle assetBundle
	{
		get {
			return m_AssetBundle;
		}
	}
	
	public void Dispose()
	{
		if (m_Disposed)
			return;
		m_AssetBundle.Unload (true);
		m_Disposed = true;
	}
}
