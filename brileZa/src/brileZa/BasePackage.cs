using System;

namespace brileZa
{
	/// <summary>
	/// A package as the updater knows it: its id and version. Versions compare part by part as
	/// numbers ("1.10" is newer than "1.9"; a missing part counts as 0).
	/// </summary>
	public class BasePackage
	{
		string m_PackageID;
		string m_Version;

		public BasePackage(string packageId, string version)
		{
			m_PackageID = packageId;
			m_Version = version;
		}

		public string PackageID
		{
			get { return m_PackageID; }
		}

		public string Version
		{
			get { return m_Version; }
		}

		/// <summary>
		/// Below zero when this version is older than the other's, zero when equal, above zero when
		/// newer.
		/// </summary>
		public int CompareVersion(BasePackage other)
		{
			string[] mine = m_Version.Split('.');
			string[] theirs = other.Version.Split('.');
			for (int i = 0; i < Math.Max(mine.Length, theirs.Length); i++)
			{
				int a = i < mine.Length ? int.Parse(mine[i]) : 0;
				int b = i < theirs.Length ? int.Parse(theirs[i]) : 0;
				if (a != b)
				{
					return a.CompareTo(b);
				}
			}
			return 0;
		}

		public bool IsNewerVersionThan(BasePackage other)
		{
			return CompareVersion(other) > 0;
		}

		public bool IsNewerOrEqualVersionThan(BasePackage other)
		{
			return CompareVersion(other) >= 0;
		}

		public override bool Equals(object obj)
		{
			return Equals(obj as BasePackage);
		}

		public bool Equals(BasePackage obj)
		{
			return obj != null && m_PackageID == obj.PackageID && m_Version == obj.Version;
		}

		public override int GetHashCode()
		{
			return m_PackageID.GetHashCode() ^ m_Version.GetHashCode();
		}
	}
}
