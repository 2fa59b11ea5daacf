using System;
using Obratec.DataBinding;
using System.ComponentModel;
using Obratec.Application.LaserEdge.Tool;
using System.Collections;
using Obratec.Coordinates;
using Obratec.Application.LaserEdge.ToolPerspective;
using Obratec.Common;
using Obratec.CoreLaser.Projection;
using Obratec.Repository.XmlRepository;

namespace Obratec.Application.LaserEdge.ToolStation
{
	/// <summary>
	/// This is the root of the tool type, placing the perspectives in a 
	/// bindable structure for plugins to access
	/// </summary>
    public class ToolStation : BindingList
	{
        #region Fields
        //tool station name as presented to the user
		protected string _name = "";

        //internal ID for named distributor station
        private string _id = null;
        
        //description of the input station
        protected string _description = "";

        private Tool.Tool _tool = null;
        private IDisplayDistributor _displayDistro = null;
      
        #endregion
        #region Constructors
        public ToolStation() {}
        #endregion
        #region Properties
        #region Perception
		public virtual String Name
		{
			get {return _name;}
			set 
			{
				_name = value;					
			}			
		}

        [Browsable(false)]
		public virtual String ID
		{
			get 
            {
                return _id;                
            }		
		}

        public virtual String Description
		{
			get {return _description;}
			set 
			{
				_description = value;					
				NotifySubscribers("Description", EventArgs.Empty);
			}			
		}

        [Browsable(false)]
        public virtual Tool.Tool Tool
        {
            get { return _tool; }
            set 
            {
                _tool = value;
            }
        }

        [Browsable(false)]
        public virtual IDisplayDistributor DisplayDistributor
        {
            get { return _displayDistro; }
            set { _displayDistro = value; }
        }


        //Read-only
        public ToolPerspective.ToolPerspective this[int index]
        {
            get
            {
                if (index == 0)
                    return _tool.Measure;
                else
                    return _tool.Actual;
            }

            set
            {
                //cannot set a perspective through the station bindingsource !
            }
        }

        #endregion
        #endregion
        #region BindingList
        protected override void AttachChildItem(object item)
        {
            //tool does not have children
        }

        protected override void SubItem_Changed(IBindingSource sender, string path, EventArgs arguments)
        {
            // irrelevant
        }

        [Browsable(false)]
        public override int Count
        {
            //always two
            get { return 2; }           
        }

        [Browsable(false)]
        public override bool IsFixedSize
        {
            get { return true; }
        }

        [Browsable(false)]
        public override bool IsReadOnly
        {
            get { return true; }
        }

        [Browsable(false)]
        public override bool IsSynchronized
        {
            get { return true; }
        }

        [Browsable(false)]
        public override Object SyncRoot
        {
            get { return this; }
        }


        [Browsable(false)]
        public override object this[string propertyPath, object[] parameters]
        {
            get
            {
                if (propertyPath == "Actual")
                     return _tool.Actual;
                else if (propertyPath == "Measure")
                    return _tool.Measure;
                else
                return null;
            }
            set
            {
                //cannot set a property like this, must specify which type
            }
        }

        #endregion
        #region IPersistentElements
        public virtual ArrayList GetPersistantData(ArrayList dataList)
        {
            //to create an instance of ToolStation for serialization
            ToolStation toolStation = new ToolStation();
            toolStation.Name = this.Name;
            toolStation.Description = this.Description;
            
            //No Transient Attributes for this object. so lets make dataList as is
            dataList.Add(toolStation);

            return dataList;
        }

        public virtual void SetPersistantData(object data)
        {
            ToolStation toolStation = (ToolStation)data;
            this.Name = toolStation.Name;
            this.Description = toolStation.Description;
        }
        #endregion
	}
}
