/*
 * Runs a list of installer commands one at a time as external processes, starting the next only
 * after the previous one exits. install resets the success count and takes an enumerator over the
 * list. installNext starts the current command, and processExited counts a zero exit code before
 * chaining back to installNext. When the enumerator runs out, OnInstallDone receives the number of
 * successful installs.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace brileZa
{
	public class PackageInstaller
	{
		public struct InstallerCommand
		{
			public string Path;
			public string Arguments;

			public InstallerCommand(string path, string args)
			{
				Path = path;
				Arguments = args;
			}

			public override string ToString()
			{
				return string.Format("<InstallerCommand: Path={0}, Arguments={1}>", Path, Arguments);
			}
		}

        public delegate void InstallDoneHandler(int installedPackageCount);
		public event InstallDoneHandler OnInstallDone; 
		
		Process m_InstallerProcess;
		IEnumerator<InstallerCommand> m_CommandEnumerator;
		
		protected int m_InstalledPackageCount;

		public virtual void install(IList<InstallerCommand> installerCommands)
		{
			m_InstalledPackageCount = 0;
			m_CommandEnumerator = installerCommands.GetEnumerator();
			installNext();
		}

		protected void installDone()
		{
			if (OnInstallDone != null)
			{
				OnInstallDone(m_InstalledPackageCount);
			}
		}

		private void installNext()
		{
			if (m_CommandEnumerator.MoveNext())
			{
				m_InstallerProcess = new Process();
				try
				{
					m_InstallerProcess.StartInfo.FileName = m_CommandEnumerator.Current.Path;
					m_InstallerProcess.StartInfo.Arguments = m_CommandEnumerator.Current.Arguments;
					m_InstallerProcess.StartInfo.CreateNoWindow = true;
					m_InstallerProcess.EnableRaisingEvents = true;
					m_InstallerProcess.Exited += new EventHandler(processExited);
					m_InstallerProcess.Start();
				}
				catch (Exception e)
				{
					Trace.TraceError(e.ToString());
					m_InstallerProcess.Dispose();
					installNext();
				}
			}
			else
			{
				installDone();
			}
		}

		private void processExited(object sender, EventArgs e)
		{
            // Only exit code zero counts: if three commands exit with 0, 1 and 0, the handler
            // receives 2.
            if (m_InstallerProcess.ExitCode == 0)
            {
                m_InstalledPackageCount++;
            }
            m_InstallerProcess.Dispose();
			installNext();
		}
	}
}
