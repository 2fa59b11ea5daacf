using System.Collections.Generic;
using System.Reflection;
using System.IO;
using System;

namespace Ralronix.CLR.Controller
{
	/// <summary>
	/// Class for storing a list of ClrController targets that are currently loaded
	/// in the system. Used for populating things like GUI menus.
	/// </summary>
	public class TargetCatalog
	{
		//
		// Members
		//
		/// <summary>
		/// List of targets to load.
		/// </summary>
		List<ITargetDescriptor> _targetDescriptors = new List<ITargetDescriptor>();

		/// <summary>
		/// When found targets, for efficiency set it's always "the same" 
		/// look for them again.
		/// </summary>
		private bool _bLoadedOnce = false;

		/// <summary>
		/// The number of targets at the end of the _targetDescriptors list
		/// that are "embedded" targets. This is used in ClrController for saving the
		/// list to external config file. In the save process non-local targets
		/// are just forgotten.
		/// </summary>
		private int _embeddedTargets = 0;

		/// <summary>
		/// Return the list of Targets for purposes of displaying
		/// in a GUI
		/// </summary>
		public ITargetDescriptor[] LoadedTargets
		{
			get { return _targetDescriptors.ToArray(); }
		}

		public int EmbeddedMark
		{
			set { _embeddedTargets = value; }
			get { return _embeddedTargets; }
		}

		/// <summary>
		/// Look through the Catalog for a known target,
		/// </summary>
		/// <param name="strName">Name of the Target</param>
		/// <param name="strFile">File location of the Target</param>
		/// <param name="ver">Four element array containing the version to match. There's 
		/// probably a better way to do this.</param>
		/// <returns>The matching Target if found, else null</returns>
		public ITargetDescriptor FindDescriptor(string strName,
												string strFile,
												int[] ver)
		{
			foreach (ITargetDescriptor	d in	_targetDescriptors)
			{
				// Matches on name and on the full path of the loading assembly, so the same target
				// loaded from another folder does not match.
				if (d.Name == strName &&
					d.GetType().Assembly.Location == strFile)
				{
					// Reads four version elements, so ver and d.Version must each hold at least
					// four or an IndexOutOfRangeException is thrown.
					bool bVersionMatch = true;
					for (int i = 0; i < 4; i++)
					{
						int a = ver[i];
						int b = d.Version[i];
						if (a != b)
						{
							bVersionMatch = false;
						}
					}
					// The first match by name, file and version is returned.
					if (bVersionMatch)
					{
						return d;
					}
				}
			}
			return null;
		}

		/// <summary>
		/// Find all the libraries in the Controller directory and look for
		/// target descriptors
		/// </summary>
		/// <returns>The number of targets loaded</returns>
		public int LoadLocalTargets()
		{
			// After the first full scan the list is taken to be unchanged, so a repeat call loads
			// nothing and returns zero.
			if (_bLoadedOnce)
			{
				return 0;
			}

			// Need to get the directory that the Controller ships in.
			string codebase = GetType().Assembly.Location;
			// Without a location for this assembly there is no folder to search, so nothing is
			// loaded.
			if (codebase == null || codebase.Length == 0)
			{
				return 0;
			}
			
			string path = System.IO.Path.GetDirectoryName(codebase);
			if (path == null || path.Length == 0)
			{
				return 0;
			}
			// Only the top folder is searched, and every dll there is loaded, not only those
			// holding targets.
			string[] dllFiles =	Directory.GetFiles(path, "*.dll");
			
			int loaded = 0;
			foreach (string strCurFile in dllFiles)
			{
				// One bad library adds zero and does not stop the scan, since load errors are
				// swallowed per file.
				loaded += LoadTargetsInAssembly(strCurFile);
			}

			return loaded;
		}

		/// <summary>
		/// Load a .NET Assembly (dll) and check it for the presence of any ITargetDescriptors.
		/// Add them to the _targetDescriptors list if any are found.
		/// </summary>
		/// <param name="strCurFile">the file to open and inspect</param>
		/// <returns>The number of ITargetDescriptors loaded</returns>
		public int LoadTargetsInAssembly(string strCurFile)
		{
			int		loaded = 0;

			try
			{
				// LoadFrom loads into the process for good; the library cannot be unloaded later.
				Assembly assy =	Assembly.LoadFrom(strCurFile);
				loaded = LoadTargetsInAssembly(assy);
			}
			catch (Exception)
			{
				// eat load error
			}
			return loaded;
		}

		/// <summary>
		/// Look for ITargetDescriptors in an assembly
		/// </summary>
		/// <param name="asm">Given an already-loaded assembly</param>
		/// <returns>The number loaded, if any</returns>
		public int LoadTargetsInAssembly(Assembly asm)
		{
			int		loaded = 0;

			try
			{
				foreach (Type type in asm.GetTypes()) 
				{
                    // Matches any interface whose simple name is ITargetDescriptor, whatever its
                    // namespace.
                    Type[] n =
                        type.FindInterfaces(
                        System.Reflection.Module.FilterTypeName, "ITargetDescriptor");
                    if (n != null && n.Length > 0) 
					{
						// Needs a public parameterless constructor; abstract types or ones without
						// it throw, and are skipped so the rest of this assembly is still scanned.
						ITargetDescriptor desc;
						try
						{
							desc = Activator.CreateInstance(
								type) as ITargetDescriptor;
						}
						catch (Exception)
						{
							continue;
						}

						// check for duplicate target
						bool	bAlreadyExists = false;
						foreach (ITargetDescriptor d in _targetDescriptors)
						{
							// Duplicates are told apart by assembly-qualified name, so loading the
							// same library twice adds nothing new.
							if (d.GetType().AssemblyQualifiedName ==
								desc.GetType().AssemblyQualifiedName)
							{
								// This target has been loaded
								bAlreadyExists = true;
							}
						}
						if (!bAlreadyExists)
						{
							// New targets are appended at the end, after any already present,
							// which matters for the embedded count kept at the end of the list.
							_targetDescriptors.Add(desc);
							loaded ++;
						}
                    }
                }

			}
			catch (Exception)
			{
				// eat load error
			}
			// If an error occurs part way, targets added before it stay in the list and are
			// counted.
			return loaded;
		}
	}
}
