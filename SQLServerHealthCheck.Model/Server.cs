/*
 * Maps one row of the dbo.Server table to an object through LINQ to SQL attributes and raises
 * change events so a DataContext can track edits. Each scalar setter does nothing for an equal
 * value; otherwise it runs the partial Changing hook, raises PropertyChanging, stores the value,
 * raises PropertyChanged, then runs the Changed hook. The Services and ServerDrives sets call back
 * into this class when children are added or removed, and those callbacks set the child's Server
 * reference. That reference setter also copies ServerID into the child, so both sides of each link
 * stay in step.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Server")]
	public partial class Server : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// Shared by every PropertyChanging event on this type, so no argument object is allocated
		/// per change. Because the property name is empty, listeners learn only that this object is
		/// about to change, not which member.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ServerID;
		
		private string _Name;
		
		private System.Nullable<int> _ProcessorCount;
		
		private string _ProcessorType;
		
		private System.Nullable<int> _MemoryInGB;

		private string _OSVersion;
		private EntitySet<Service> _Services;
		
		private EntitySet<ServerDrive> _ServerDrives;
		
    #region Extensibility Method Definitions
    /// <summary>
    /// Partial hooks with no body here; when no other part of the class implements one, its calls
    /// are dropped and cost nothing.
    /// </summary>
    partial void OnLoaded();
    partial void OnValidate(ChangeAction action);
    partial void OnCreated();
    partial void OnServerIDChanging(int value);
    partial void OnServerIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnProcessorCountChanging(System.Nullable<int> value);
    partial void OnProcessorCountChanged();
    partial void OnProcessorTypeChanging(string value);
    partial void OnProcessorTypeChanged();
    partial void OnMemoryInGBChanging(System.Nullable<int> value);
    partial void OnMemoryInGBChanged();
    partial void OnOSVersionChanging(string value);
    partial void OnOSVersionChanged();
    #endregion
		
		public Server()
		{
			// The sets are built before OnCreated runs, so that hook already sees both collections
			// with their callbacks in place.
			this._Services = new EntitySet<Service>(new Action<Service>(this.attach_Services), new Action<Service>(this.detach_Services));
			this._ServerDrives = new EntitySet<ServerDrive>(new Action<ServerDrive>(this.attach_ServerDrives), new Action<ServerDrive>(this.detach_ServerDrives));
			OnCreated();
		}
		
		/// <summary>
		/// The database fills this identity key on insert, and AutoSync.OnInsert copies it back.
		/// Children copy ServerID at the moment they are linked, so a child linked to an unsaved
		/// Server receives 0.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ServerID
		{
			get
			{
				return this._ServerID;
			}
			set
			{
				// String != compares text, so assigning an equal string raises no events. For the
				// nullable properties, null against null counts as equal and null against 5 does
				// not.
				if ((this._ServerID != value))
				{
					this.OnServerIDChanging(value);
					this.SendPropertyChanging();
					this._ServerID = value;
					this.SendPropertyChanged("ServerID");
					this.OnServerIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(50)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				if ((this._Name != value))
				{
					this.OnNameChanging(value);
					this.SendPropertyChanging();
					this._Name = value;
					this.SendPropertyChanged("Name");
					this.OnNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessorCount", DbType="Int")]
		public System.Nullable<int> ProcessorCount
		{
			get
			{
				return this._ProcessorCount;
			}
			set
			{
				if ((this._ProcessorCount != value))
				{
					this.OnProcessorCountChanging(value);
					this.SendPropertyChanging();
					this._ProcessorCount = value;
					this.SendPropertyChanged("ProcessorCount");
					this.OnProcessorCountChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProcessorType", DbType="VarChar(200)")]
		public string ProcessorType
		{
			get
			{
				return this._ProcessorType;
			}
			set
			{
				if ((this._ProcessorType != value))
				{
					this.OnProcessorTypeChanging(value);
					this.SendPropertyChanging();
					this._ProcessorType = value;
					this.SendPropertyChanged("ProcessorType");
					this.OnProcessorTypeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_MemoryInGB", DbType="Int")]
		public System.Nullable<int> MemoryInGB
		{
			get
			{
				return this._MemoryInGB;
			}
			set
			{
				if ((this._MemoryInGB != value))
				{
					this.OnMemoryInGBChanging(value);
					this.SendPropertyChanging();
					this._MemoryInGB = value;
					this.SendPropertyChanged("MemoryInGB");
					this.OnMemoryInGBChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage = "_OSVersion", DbType = "Varchar(50)")]
		public string OSVersion
		{
			get
			{
				return this._OSVersion;
			}
			set
			{
				if (this._OSVersion != value)
				{
					this.OnOSVersionChanging(value);
					this.SendPropertyChanging();
					this._OSVersion = value;
					this.SendPropertyChanged("OSVersion");
					this.OnOSVersionChanged();
				}
			}
		}

		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Server_Service", Storage="_Services", ThisKey="ServerID", OtherKey="ServerID")]
		public EntitySet<Service> Services
		{
			get
			{
				return this._Services;
			}
			set
			{
				// Assign refills the existing set instead of replacing the field, so the callbacks
				// wired in the constructor are kept.
				this._Services.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Server_ServerDrive", Storage="_ServerDrives", ThisKey="ServerID", OtherKey="ServerID")]
		public EntitySet<ServerDrive> ServerDrives
		{
			get
			{
				return this._ServerDrives;
			}
			set
			{
				this._ServerDrives.Assign(value);
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
				
		/// <summary>
		/// The null check covers an object with no subscribers.
		/// </summary>
		protected virtual void SendPropertyChanging()
		{
			if ((this.PropertyChanging != null))
			{
				this.PropertyChanging(this, emptyChangingEventArgs);
			}
		}
		
		protected virtual void SendPropertyChanged(String propertyName)
		{
			if ((this.PropertyChanged != null))
			{
				this.PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
			}
		}
		
		/// <summary>
		/// Called when a Service enters Services. Raising PropertyChanging marks this parent as
		/// changing; setting entity.Server makes the child record this server and copy its
		/// ServerID.
		/// </summary>
		private void attach_Services(Service entity)
		{
			this.SendPropertyChanging();
			entity.Server = this;
		}
		
		/// <summary>
		/// Clearing the child's Server also resets the child's ServerID to null.
		/// </summary>
		private void detach_Services(Service entity)
		{
			this.SendPropertyChanging();
			entity.Server = null;
		}
		
		private void attach_ServerDrives(ServerDrive entity)
		{
			this.SendPropertyChanging();
			entity.Server = this;
		}
		
		private void detach_ServerDrives(ServerDrive entity)
		{
			this.SendPropertyChanging();
			entity.Server = null;
		}
	}
}
#pragma warning restore 1591
