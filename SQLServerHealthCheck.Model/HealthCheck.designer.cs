namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.Data;
	using System.Collections.Generic;
	using System.Reflection;
	using System.Linq.Expressions;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.DatabaseAttribute(Name="SQLServerHealthCheck")]
	public class HealthCheckDataContext : System.Data.Linq.DataContext
	{
		
		private static System.Data.Linq.Mapping.MappingSource mappingSource = new AttributeMappingSource();
		
		public HealthCheckDataContext(string connection) : 
				base(connection, mappingSource)
		{
		}
		
		public HealthCheckDataContext(System.Data.IDbConnection connection) : 
				base(connection, mappingSource)
		{
		}
		
		public HealthCheckDataContext(string connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public HealthCheckDataContext(System.Data.IDbConnection connection, System.Data.Linq.Mapping.MappingSource mappingSource) : 
				base(connection, mappingSource)
		{
		}
		
		public System.Data.Linq.Table<Database> Databases
		{
			get
			{
				return this.GetTable<Database>();
			}
		}
		
		public System.Data.Linq.Table<DatabaseFile> DatabaseFiles
		{
			get
			{
				return this.GetTable<DatabaseFile>();
			}
		}
		
		public System.Data.Linq.Table<Service> Services
		{
			get
			{
				return this.GetTable<Service>();
			}
		}
		
		public System.Data.Linq.Table<Server> Servers
		{
			get
			{
				return this.GetTable<Server>();
			}
		}
		
		public System.Data.Linq.Table<ServerDrive> ServerDrives
		{
			get
			{
				return this.GetTable<ServerDrive>();
			}
		}
		
		public System.Data.Linq.Table<DatabaseTableDetail> DatabaseTableDetails
		{
			get
			{
				return this.GetTable<DatabaseTableDetail>();
			}
		}
		
		public System.Data.Linq.Table<IndexFragmentationDetail> IndexFragmentationDetails
		{
			get
			{
				return this.GetTable<IndexFragmentationDetail>();
			}
		}
		
		public System.Data.Linq.Table<SQLAgentJobDetails> SQLAgentJobDetails
		{
			get
			{
				return this.GetTable<SQLAgentJobDetails>();
			}
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.ClearAll")]
		public int ClearAll()
		{
			IExecuteResult result = this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())));
			return ((int)(result.ReturnValue));
		}
		
		[global::System.Data.Linq.Mapping.FunctionAttribute(Name="dbo.GetDescriptionFromProductVersion", IsComposable=true)]
		public string GetDescriptionFromProductVersion([global::System.Data.Linq.Mapping.ParameterAttribute(Name="ProductVersion", DbType="VarChar(12)")] string productVersion)
		{
			return ((string)(this.ExecuteMethodCall(this, ((MethodInfo)(MethodInfo.GetCurrentMethod())), productVersion).ReturnValue));
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.[Database]")]
	public class Database : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DatabaseID;
		
		private int _ServiceID;
		
		private string _DatabaseName;
		
		private string _Collation;
		
		private string _Owner;
		
		private string _RecoveryModel;
		
		private string _State;
		
		private string _CompatibilityLevel;
		
		private string _DatabaseVersion;
		
		private System.Nullable<System.DateTime> _CreateDate;
		
		private System.Nullable<System.DateTime> _LatestFullBackup;
		
		private System.Nullable<System.DateTime> _LatestDifferentialBackup;
		
		private System.Nullable<System.DateTime> _LatestLogBackup;
		
		private EntitySet<DatabaseFile> _DatabaseFiles;
		
		private EntitySet<DatabaseTableDetail> _DatabaseTableDetails;
		
		private EntityRef<Service> _Service;
		
		public Database()
		{
			this._DatabaseFiles = new EntitySet<DatabaseFile>(new Action<DatabaseFile>(this.attach_DatabaseFiles), new Action<DatabaseFile>(this.detach_DatabaseFiles));
			this._DatabaseTableDetails = new EntitySet<DatabaseTableDetail>(new Action<DatabaseTableDetail>(this.attach_DatabaseTableDetails), new Action<DatabaseTableDetail>(this.detach_DatabaseTableDetails));
			this._Service = default(EntityRef<Service>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int DatabaseID
		{
			get
			{
				return this._DatabaseID;
			}
			set
			{
				if ((this._DatabaseID != value))
				{
					this.SendPropertyChanging();
					this._DatabaseID = value;
					this.SendPropertyChanged("DatabaseID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceID", DbType="Int NOT NULL")]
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
					if (this._Service.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ServiceID = value;
					this.SendPropertyChanged("ServiceID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseName", DbType="VarChar(200)")]
		public string DatabaseName
		{
			get
			{
				return this._DatabaseName;
			}
			set
			{
				if ((this._DatabaseName != value))
				{
					this.SendPropertyChanging();
					this._DatabaseName = value;
					this.SendPropertyChanged("DatabaseName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Collation", DbType="VarChar(100)")]
		public string Collation
		{
			get
			{
				return this._Collation;
			}
			set
			{
				if ((this._Collation != value))
				{
					this.SendPropertyChanging();
					this._Collation = value;
					this.SendPropertyChanged("Collation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Owner", DbType="VarChar(100)")]
		public string Owner
		{
			get
			{
				return this._Owner;
			}
			set
			{
				if ((this._Owner != value))
				{
					this.SendPropertyChanging();
					this._Owner = value;
					this.SendPropertyChanged("Owner");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecoveryModel", DbType="VarChar(20)")]
		public string RecoveryModel
		{
			get
			{
				return this._RecoveryModel;
			}
			set
			{
				if ((this._RecoveryModel != value))
				{
					this.SendPropertyChanging();
					this._RecoveryModel = value;
					this.SendPropertyChanged("RecoveryModel");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_State", DbType="VarChar(100)")]
		public string State
		{
			get
			{
				return this._State;
			}
			set
			{
				if ((this._State != value))
				{
					this.SendPropertyChanging();
					this._State = value;
					this.SendPropertyChanged("State");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CompatibilityLevel", DbType="VarChar(50)")]
		public string CompatibilityLevel
		{
			get
			{
				return this._CompatibilityLevel;
			}
			set
			{
				if ((this._CompatibilityLevel != value))
				{
					this.SendPropertyChanging();
					this._CompatibilityLevel = value;
					this.SendPropertyChanged("CompatibilityLevel");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseVersion", DbType="VarChar(50)")]
		public string DatabaseVersion
		{
			get
			{
				return this._DatabaseVersion;
			}
			set
			{
				if ((this._DatabaseVersion != value))
				{
					this.SendPropertyChanging();
					this._DatabaseVersion = value;
					this.SendPropertyChanged("DatabaseVersion");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_CreateDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> CreateDate
		{
			get
			{
				return this._CreateDate;
			}
			set
			{
				if ((this._CreateDate != value))
				{
					this.SendPropertyChanging();
					this._CreateDate = value;
					this.SendPropertyChanged("CreateDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LatestFullBackup", DbType="DateTime")]
		public System.Nullable<System.DateTime> LatestFullBackup
		{
			get
			{
				return this._LatestFullBackup;
			}
			set
			{
				if ((this._LatestFullBackup != value))
				{
					this.SendPropertyChanging();
					this._LatestFullBackup = value;
					this.SendPropertyChanged("LatestFullBackup");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LatestDifferentialBackup", DbType="DateTime")]
		public System.Nullable<System.DateTime> LatestDifferentialBackup
		{
			get
			{
				return this._LatestDifferentialBackup;
			}
			set
			{
				if ((this._LatestDifferentialBackup != value))
				{
					this.SendPropertyChanging();
					this._LatestDifferentialBackup = value;
					this.SendPropertyChanged("LatestDifferentialBackup");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LatestLogBackup", DbType="DateTime")]
		public System.Nullable<System.DateTime> LatestLogBackup
		{
			get
			{
				return this._LatestLogBackup;
			}
			set
			{
				if ((this._LatestLogBackup != value))
				{
					this.SendPropertyChanging();
					this._LatestLogBackup = value;
					this.SendPropertyChanged("LatestLogBackup");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Database_DatabaseFile", Storage="_DatabaseFiles", ThisKey="DatabaseID", OtherKey="DatabaseID")]
		public EntitySet<DatabaseFile> DatabaseFiles
		{
			get
			{
				return this._DatabaseFiles;
			}
			set
			{
				this._DatabaseFiles.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Database_DatabaseTableDetail", Storage="_DatabaseTableDetails", ThisKey="DatabaseID", OtherKey="DatabaseID")]
		public EntitySet<DatabaseTableDetail> DatabaseTableDetails
		{
			get
			{
				return this._DatabaseTableDetails;
			}
			set
			{
				this._DatabaseTableDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_Database", Storage="_Service", ThisKey="ServiceID", OtherKey="ServiceID", IsForeignKey=true)]
		public Service Service
		{
			get
			{
				return this._Service.Entity;
			}
			set
			{
				Service previousValue = this._Service.Entity;
				if (((previousValue != value) 
							|| (this._Service.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Service.Entity = null;
						previousValue.Databases.Remove(this);
					}
					this._Service.Entity = value;
					if ((value != null))
					{
						value.Databases.Add(this);
						this._ServiceID = value.ServiceID;
					}
					else
					{
						this._ServiceID = default(int);
					}
					this.SendPropertyChanged("Service");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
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
		
		private void attach_DatabaseFiles(DatabaseFile entity)
		{
			this.SendPropertyChanging();
			entity.Database = this;
		}
		
		private void detach_DatabaseFiles(DatabaseFile entity)
		{
			this.SendPropertyChanging();
			entity.Database = null;
		}

		private void attach_DatabaseTableDetails(DatabaseTableDetail entity)
		{
			this.SendPropertyChanging();
			entity.Database = this;
		}
		
		private void detach_DatabaseTableDetails(DatabaseTableDetail entity)
		{
			this.SendPropertyChanging();
			entity.Database = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.DatabaseFile")]
	public class DatabaseFile : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DatabaseFileID;
		
		private int _DatabaseID;
		
		private string _File;
		
		private string _FileGroup;
		
		private string _Drive;
		
		private System.Nullable<decimal> _SizeInMb;
		
		private EntityRef<Database> _Database;
		
		public DatabaseFile()
		{
			this._Database = default(EntityRef<Database>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseFileID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int DatabaseFileID
		{
			get
			{
				return this._DatabaseFileID;
			}
			set
			{
				if ((this._DatabaseFileID != value))
				{
					this.SendPropertyChanging();
					this._DatabaseFileID = value;
					this.SendPropertyChanged("DatabaseFileID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseID", DbType="Int NOT NULL")]
		public int DatabaseID
		{
			get
			{
				return this._DatabaseID;
			}
			set
			{
				if ((this._DatabaseID != value))
				{
					if (this._Database.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._DatabaseID = value;
					this.SendPropertyChanged("DatabaseID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_File", Name="[File]", DbType="VarChar(150) NOT NULL", CanBeNull=false)]
		public string File
		{
			get
			{
				return this._File;
			}
			set
			{
				if ((this._File != value))
				{
					this.SendPropertyChanging();
					this._File = value;
					this.SendPropertyChanged("File");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FileGroup", DbType="VarChar(150)")]
		public string FileGroup
		{
			get
			{
				return this._FileGroup;
			}
			set
			{
				if ((this._FileGroup != value))
				{
					this.SendPropertyChanging();
					this._FileGroup = value;
					this.SendPropertyChanged("FileGroup");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Drive", DbType="VarChar(50)")]
		public string Drive
		{
			get
			{
				return this._Drive;
			}
			set
			{
				if ((this._Drive != value))
				{
					this.SendPropertyChanging();
					this._Drive = value;
					this.SendPropertyChanged("Drive");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SizeInMb", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> SizeInMb
		{
			get
			{
				return this._SizeInMb;
			}
			set
			{
				if ((this._SizeInMb != value))
				{
					this.SendPropertyChanging();
					this._SizeInMb = value;
					this.SendPropertyChanged("SizeInMb");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Database_DatabaseFile", Storage="_Database", ThisKey="DatabaseID", OtherKey="DatabaseID", IsForeignKey=true)]
		public Database Database
		{
			get
			{
				return this._Database.Entity;
			}
			set
			{
				Database previousValue = this._Database.Entity;
				if (((previousValue != value) 
							|| (this._Database.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Database.Entity = null;
						previousValue.DatabaseFiles.Remove(this);
					}
					this._Database.Entity = value;
					if ((value != null))
					{
						value.DatabaseFiles.Add(this);
						this._DatabaseID = value.DatabaseID;
					}
					else
					{
						this._DatabaseID = default(int);
					}
					this.SendPropertyChanged("Database");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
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
	}
}
#pragma warning restore 1591
