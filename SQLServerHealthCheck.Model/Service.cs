/*
 * Maps one row of dbo.Service, keyed by the database-assigned ServiceID, with a nullable ServerID
 * pointing at its Server. The class is the parent of four sets (job details, logins, settings and
 * databases), whose attach and detach callbacks set or clear each child's Service. It is also a
 * child of Server through an EntityRef, and setting that reference removes this service from the
 * old server's Services, adds it to the new one and copies the key. Scalar setters skip equal
 * values and otherwise call the Changing hook, raise PropertyChanging, store the value, raise
 * PropertyChanged and call the Changed hook.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Service")]
	public partial class Service : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ServiceID;
		
		/// <summary>
		/// Nullable, so a service can exist without a server; unlinking stores null here rather
		/// than 0.
		/// </summary>
		private System.Nullable<int> _ServerID;
		
		private string _Name;
		
		private string _LogOnAs;
		
		private string _StartMode;
		
		private System.Nullable<int> _ServiceTypeID;
		
		private string _ProductVersion;
		
		private string _Edition;
		
		private string _Description;
		
		private EntitySet<SQLAgentJobDetails> _SQLAgentJobDetails;
		
		private EntitySet<Login> _Logins;
		
		private EntitySet<ServiceSetting> _ServiceSettings;
		
		private EntitySet<Database> _Databases;
		
		private EntityRef<Server> _Server;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(ChangeAction action);
    partial void OnCreated();
    partial void OnServiceIDChanging(int value);
    partial void OnServiceIDChanged();
    partial void OnServerIDChanging(System.Nullable<int> value);
    partial void OnServerIDChanged();
    partial void OnNameChanging(string value);
    partial void OnNameChanged();
    partial void OnLogOnAsChanging(string value);
    partial void OnLogOnAsChanged();
    partial void OnStartModeChanging(string value);
    partial void OnStartModeChanged();
    partial void OnServiceTypeIDChanging(System.Nullable<int> value);
    partial void OnServiceTypeIDChanged();
    partial void OnProductVersionChanging(string value);
    partial void OnProductVersionChanged();
    partial void OnEditionChanging(string value);
    partial void OnEditionChanged();
    partial void OnDescriptionChanging(string value);
    partial void OnDescriptionChanged();
    #endregion

		/// <summary>
		/// Builds the connection-style instance name, e.g. Server.Name "DB01" with Name "SQL2"
		/// gives "DB01\SQL2"; an empty or null Name gives just "DB01".
		/// </summary>
		public string InstanceName
		{
			// Has no ColumnAttribute, so LINQ to SQL neither reads nor writes it; the value is
			// rebuilt from Name and Server.Name on each read.
			get
			{
				// Needs Server loaded; a null Server throws here. A null Name counts as empty.
				return !string.IsNullOrEmpty(this.Name) ? this.Server.Name + @"\" + this.Name : this.Server.Name;
			}
		}

		public Service()
		{
			// Each set is given its callbacks here. OnCreated runs after all four sets and the
			// Server reference are initialised.
			this._SQLAgentJobDetails = new EntitySet<SQLAgentJobDetails>(new Action<SQLAgentJobDetails>(this.attach_SQLAgentJobDetails), new Action<SQLAgentJobDetails>(this.detach_SQLAgentJobDetails));
			this._Logins = new EntitySet<Login>(new Action<Login>(this.attach_Logins), new Action<Login>(this.detach_Logins));
			this._ServiceSettings = new EntitySet<ServiceSetting>(new Action<ServiceSetting>(this.attach_ServiceSettings), new Action<ServiceSetting>(this.detach_ServiceSettings));
			this._Databases = new EntitySet<Database>(new Action<Database>(this.attach_Databases), new Action<Database>(this.detach_Databases));
			this._Server = default(EntityRef<Server>);
			OnCreated();
		}
		
		/// <summary>
		/// The database fills this identity key on insert, and AutoSync.OnInsert copies it back to
		/// the object.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ServiceID
		{
			get
			{
				return this._ServiceID;
			}
			set
			{
				if ((this._ServiceID != value))
				{
					this.OnServiceIDChanging(value);
					this.SendPropertyChanging();
					this._ServiceID = value;
					this.SendPropertyChanged("ServiceID");
					this.OnServiceIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerID", DbType="Int")]
		public System.Nullable<int> ServerID
		{
			get
			{
				return this._ServerID;
			}
			set
			{
				if ((this._ServerID != value))
				{
					// Once Server has been loaded or assigned, the key must follow that reference,
					// so a direct change throws ForeignKeyReferenceAlreadyHasValueException.
					// Change the server through the Server property instead.
					if (this._Server.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnServerIDChanging(value);
					this.SendPropertyChanging();
					this._ServerID = value;
					this.SendPropertyChanged("ServerID");
					this.OnServerIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(100)")]
		public string Name
		{
			get
			{
				return this._Name;
			}
			set
			{
				// Name feeds InstanceName: a null or empty value makes the instance name equal the
				// server name alone.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LogOnAs", DbType="VarChar(50)")]
		public string LogOnAs
		{
			get
			{
				return this._LogOnAs;
			}
			set
			{
				if ((this._LogOnAs != value))
				{
					this.OnLogOnAsChanging(value);
					this.SendPropertyChanging();
					this._LogOnAs = value;
					this.SendPropertyChanged("LogOnAs");
					this.OnLogOnAsChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_StartMode", DbType="VarChar(50)")]
		public string StartMode
		{
			get
			{
				return this._StartMode;
			}
			set
			{
				if ((this._StartMode != value))
				{
					this.OnStartModeChanging(value);
					this.SendPropertyChanging();
					this._StartMode = value;
					this.SendPropertyChanged("StartMode");
					this.OnStartModeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceTypeID", DbType="Int")]
		public System.Nullable<int> ServiceTypeID
		{
			get
			{
				return this._ServiceTypeID;
			}
			set
			{
				if ((this._ServiceTypeID != value))
				{
					this.OnServiceTypeIDChanging(value);
					this.SendPropertyChanging();
					this._ServiceTypeID = value;
					this.SendPropertyChanged("ServiceTypeID");
					this.OnServiceTypeIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ProductVersion", DbType="VarChar(13)")]
		public string ProductVersion
		{
			get
			{
				return this._ProductVersion;
			}
			set
			{
				if ((this._ProductVersion != value))
				{
					this.OnProductVersionChanging(value);
					this.SendPropertyChanging();
					this._ProductVersion = value;
					this.SendPropertyChanged("ProductVersion");
					this.OnProductVersionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Edition", DbType="VarChar(50)")]
		public string Edition
		{
			get
			{
				return this._Edition;
			}
			set
			{
				if ((this._Edition != value))
				{
					this.OnEditionChanging(value);
					this.SendPropertyChanging();
					this._Edition = value;
					this.SendPropertyChanged("Edition");
					this.OnEditionChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(100)")]
		public string Description
		{
			get
			{
				return this._Description;
			}
			set
			{
				if ((this._Description != value))
				{
					this.OnDescriptionChanging(value);
					this.SendPropertyChanging();
					this._Description = value;
					this.SendPropertyChanged("Description");
					this.OnDescriptionChanged();
				}
			}
		}
		
		/// <summary>
		/// ThisKey and OtherKey name members, not columns: ServiceID here is matched to the child's
		/// ServiceID member.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_SQLAgentJobDetails", Storage="_SQLAgentJobDetails", ThisKey="ServiceID", OtherKey="ServiceID")]
		public EntitySet<SQLAgentJobDetails> SQLAgentJobDetails
		{
			get
			{
				return this._SQLAgentJobDetails;
			}
			set
			{
				this._SQLAgentJobDetails.Assign(value);
			}
		}
		
		/// <summary>
		/// OtherKey names the Login member as ServiceId, with that casing, while job details and
		/// databases use ServiceID. Each name must match the child member exactly.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_Login", Storage="_Logins", ThisKey="ServiceID", OtherKey="ServiceId")]
		public EntitySet<Login> Logins
		{
			get
			{
				return this._Logins;
			}
			set
			{
				this._Logins.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_ServiceSetting", Storage="_ServiceSettings", ThisKey="ServiceID", OtherKey="ServiceId")]
		public EntitySet<ServiceSetting> ServiceSettings
		{
			get
			{
				return this._ServiceSettings;
			}
			set
			{
				this._ServiceSettings.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_Database", Storage="_Databases", ThisKey="ServiceID", OtherKey="ServiceID")]
		public EntitySet<Database> Databases
		{
			get
			{
				return this._Databases;
			}
			set
			{
				this._Databases.Assign(value);
			}
		}
		
		/// <summary>
		/// IsForeignKey marks this as the child side of the Server_Service link, which
		/// Server.Services declares from the parent side.
		/// </summary>
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Server_Service", Storage="_Server", ThisKey="ServerID", OtherKey="ServerID", IsForeignKey=true)]
		public Server Server
		{
			get
			{
				return this._Server.Entity;
			}
			set
			{
				Server previousValue = this._Server.Entity;
				// The second test lets the first assignment run even when both sides are null, so
				// assigning null to a new service still marks the reference as assigned.
				if (((previousValue != value) 
							|| (this._Server.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. Remove calls the old server's
						// detach_Services, which sets Server to null; that nested call sees null
						// equal to null on an assigned reference and returns without recursing.
						this._Server.Entity = null;
						previousValue.Services.Remove(this);
					}
					this._Server.Entity = value;
					if ((value != null))
					{
						// Add calls the new server's attach_Services, which sets Server to value
						// again; that nested call sees the same value already assigned and does
						// nothing.
						value.Services.Add(this);
						// The field is written directly because the ServerID setter would throw
						// now that the reference is assigned; no ServerID events are raised.
						this._ServerID = value.ServerID;
					}
					else
					{
						this._ServerID = default(Nullable<int>);
					}
					this.SendPropertyChanged("Server");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// The same shared empty-name argument is passed for every change on this object.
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
		/// Each attach callback follows one pattern: raise PropertyChanging on this parent, then
		/// point the child's Service at this object. The child's own setter then records the link.
		/// </summary>
		private void attach_SQLAgentJobDetails(SQLAgentJobDetails entity)
		{
			this.SendPropertyChanging();
			entity.Service = this;
		}
		
		/// <summary>
		/// Clearing the child's Service breaks the link from the child's side once the child has
		/// left the set.
		/// </summary>
		private void detach_SQLAgentJobDetails(SQLAgentJobDetails entity)
		{
			this.SendPropertyChanging();
			entity.Service = null;
		}
		
		private void attach_Logins(Login entity)
		{
			this.SendPropertyChanging();
			entity.Service = this;
		}
		
		private void detach_Logins(Login entity)
		{
			this.SendPropertyChanging();
			entity.Service = null;
		}
		
		private void attach_ServiceSettings(ServiceSetting entity)
		{
			this.SendPropertyChanging();
			entity.Service = this;
		}
		
		private void detach_ServiceSettings(ServiceSetting entity)
		{
			this.SendPropertyChanging();
			entity.Service = null;
		}
		
		/// <summary>
		/// Databases follow the same attach and detach pattern as the other three sets.
		/// </summary>
		private void attach_Databases(Database entity)
		{
			this.SendPropertyChanging();
			entity.Service = this;
		}
		
		private void detach_Databases(Database entity)
		{
			this.SendPropertyChanging();
			entity.Service = null;
		}
	}
}
#pragma warning restore 1591
