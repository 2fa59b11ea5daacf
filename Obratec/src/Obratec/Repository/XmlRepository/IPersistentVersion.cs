/*
 * Contracts for persisted objects: a settable version number, and a table of persistent elements
 * with a read-only element order as strings.
 */
using System;
using System.Collections;

namespace Obratec.Repository.XmlRepository
{  
  public interface IPersistentVersion
  {
    int Version {get; set; }
  }

  /// <summary>
  /// Summary description for IPersistentElements.
  /// </summary>
  public interface IPersistentElements
	{
    Hashtable PersistentElements {get; set; }
    string[] ElementOrder { get; }
	}
}
