/*
 * Holds a package ID, or an ID plus a version, and tests packages against it: one class matches on
 * PackageID alone, the other on both PackageID and Version, each by exact string equality.
 */
using System;

namespace brileZa
{
	public class GenericPackageComparer<T> where T : BasePackage
	{
		string m_PackageId;

		public GenericPackageComparer(string id)
		{
			m_PackageId = id;
		}

		public bool compare(T item)
		{
			return item.PackageID == m_PackageId;
		}
	}

	public class GenericPackageVersionComparer<T> where T : BasePackage
	{
		string m_PackageId;
		string m_Version;

		public GenericPackageVersionComparer(string id, string version)
		{
			m_PackageId = id;
			m_Version = version;
		}

		public bool compare(T item)
		{
			return item.PackageID == m_PackageId && item.Version == m_Version;
		}
	}
}
