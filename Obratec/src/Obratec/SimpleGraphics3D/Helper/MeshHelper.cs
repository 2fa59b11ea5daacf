using System;
using System.ComponentModel;
using Microsoft.DirectX;
using Microsoft.DirectX.Direct3D;

using Obratec.Logging;
using Obratec.DataBinding;
using Obratec.Coordinates;
using MiraTro;

namespace Obratec.SimpleGraphics3D.Helper
{
	/// <summary>
	/// Summary description for MeshHelper.
	/// </summary>
	public class MeshHelper : BindingSource, IMeshObject
	{
		private string _name;
		/// <summary>
		/// NotSet until a type is chosen.
		/// </summary>
		private MeshType _type = MeshType.NotSet;
		private Coord3D _dimension;
		/// <summary>
		/// Used only when the type is a file model.
		/// </summary>
		private string _fileName = null;

		#region Constructor
		/// <summary>
		/// Sets the default name for the type.
		/// </summary>
		public MeshHelper(MeshType type) : this(type, new Coord3D())
		{
		}

		public MeshHelper(MeshType type, ICoord3D dimension)
		{
			_type = type;
			_dimension = new Coord3D(dimension);
			SetDefaultName(type);
		}

		#endregion

		#region Private Methods
		private void SetDefaultName(MeshType type)
		{
			if (type == MeshType.Tool)
				SetDefaultToolName();
			else
				_name = type.ToString();
		}

		/// <summary>
		/// Name used for the tool model.
		/// </summary>
		private void SetDefaultToolName()
		{
			_name = _fileName == null ? MeshType.Tool.ToString() : System.IO.Path.GetFileNameWithoutExtension(_fileName);
		}
		#endregion

		#region IMesh Interface Implementation
		
		/// <summary>
		/// Name - Probably unecessary, as no application of the virtual environment
		/// cares about the name of an object, but, then again, it's there, so we
		/// have to implement it.
		/// </summary>
		[Browsable(false)]
		public string Name
		{
			get
			{
                return _name;
			}
			set
			{
                _name = value;
                NotifyPropertyChanged("Name");
            }
		}

		/// <summary>
		/// What kind of mesh is this? Determines how to interpret the 
		/// Dimension values, and makes renaming the object simple.
		/// </summary>
		public MeshType Type
		{
			get
			{
                return _type;
			}
			set
			{
                _type = value;
                SetDefaultName(value);
                NotifyPropertyChanged("Type");
            }
		}

		/// <summary>
		/// Accessor to the path and name of the file, if the type is a file model
		///	</summary>
		public string FileName
		{
			get
			{
                return _fileName;
			}
			set
			{
                _fileName = value;
                if (_type == MeshType.Tool)
                    SetDefaultToolName();
                NotifyPropertyChanged("FileName");
            }
		}

		/// <summary>
		/// Dimension of the object, if it's a sphere, box, or cylinder. For a sphere,
		/// the X represents the radius, Y and Z are ignored. For a cylinder, the X represents the
		/// diamater, the Z represents the height (the Y value is ignored). For a 
		/// box object, all dimensions are honoured.
		/// </summary>
		[TypeConverter(typeof(Coord3DTypeConverter))]
		public ICoord3D Dimension
		{
			get
			{
                return _dimension;
			}
			set
			{
                _dimension = new Coord3D(value);
                NotifyPropertyChanged("Dimension");
            }
		}
		#endregion
	}
}
