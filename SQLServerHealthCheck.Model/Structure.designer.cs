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
	
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.[Table]")]
	public partial class Table : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _TableID;
		
		private int _DatabaseID;
		
		private string _TableName;
		
		private System.Nullable<int> _Rows;
		
		private System.Nullable<decimal> _TotalSize;
		
		private System.Nullable<decimal> _DataSize;
		
		private System.Nullable<decimal> _IndexSize;
		
		private System.Nullable<decimal> _Unused;
		
		private EntitySet<Column> _Columns;
		
		private EntitySet<Index> _Indexes;
		
		private EntityRef<Database> _Database;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnTableIDChanging(int value);
    partial void OnTableIDChanged();
    partial void OnDatabaseIDChanging(int value);
    partial void OnDatabaseIDChanged();
    partial void OnTableNameChanging(string value);
    partial void OnTableNameChanged();
    partial void OnRowsChanging(System.Nullable<int> value);
    partial void OnRowsChanged();
    partial void OnTotalSizeChanging(System.Nullable<decimal> value);
    partial void OnTotalSizeChanged();
    partial void OnDataSizeChanging(System.Nullable<decimal> value);
    partial void OnDataSizeChanged();
    partial void OnIndexSizeChanging(System.Nullable<decimal> value);
    partial void OnIndexSizeChanged();
    partial void OnUnusedChanging(System.Nullable<decimal> value);
    partial void OnUnusedChanged();
    #endregion
		
		public Table()
		{
			this._Columns = new EntitySet<Column>(new Action<Column>(this.attach_Columns), new Action<Column>(this.detach_Columns));
			this._Indexes = new EntitySet<Index>(new Action<Index>(this.attach_Indexes), new Action<Index>(this.detach_Indexes));
			this._Database = default(EntityRef<Database>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int TableID
		{
			get
			{
				return this._TableID;
			}
			set
			{
				if ((this._TableID != value))
				{
					this.OnTableIDChanging(value);
					this.SendPropertyChanging();
					this._TableID = value;
					this.SendPropertyChanged("TableID");
					this.OnTableIDChanged();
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
					this.OnDatabaseIDChanging(value);
					this.SendPropertyChanging();
					this._DatabaseID = value;
					this.SendPropertyChanged("DatabaseID");
					this.OnDatabaseIDChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableName", DbType="VarChar(126) NOT NULL", CanBeNull=false)]
		public string TableName
		{
			get
			{
				return this._TableName;
			}
			set
			{
				if ((this._TableName != value))
				{
					this.OnTableNameChanging(value);
					this.SendPropertyChanging();
					this._TableName = value;
					this.SendPropertyChanged("TableName");
					this.OnTableNameChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Rows", DbType="Int")]
		public System.Nullable<int> Rows
		{
			get
			{
				return this._Rows;
			}
			set
			{
				if ((this._Rows != value))
				{
					this.OnRowsChanging(value);
					this.SendPropertyChanging();
					this._Rows = value;
					this.SendPropertyChanged("Rows");
					this.OnRowsChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalSize", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> TotalSize
		{
			get
			{
				return this._TotalSize;
			}
			set
			{
				if ((this._TotalSize != value))
				{
					this.OnTotalSizeChanging(value);
					this.SendPropertyChanging();
					this._TotalSize = value;
					this.SendPropertyChanged("TotalSize");
					this.OnTotalSizeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DataSize", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> DataSize
		{
			get
			{
				return this._DataSize;
			}
			set
			{
				if ((this._DataSize != value))
				{
					this.OnDataSizeChanging(value);
					this.SendPropertyChanging();
					this._DataSize = value;
					this.SendPropertyChanged("DataSize");
					this.OnDataSizeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexSize", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> IndexSize
		{
			get
			{
				return this._IndexSize;
			}
			set
			{
				if ((this._IndexSize != value))
				{
					this.OnIndexSizeChanging(value);
					this.SendPropertyChanging();
					this._IndexSize = value;
					this.SendPropertyChanged("IndexSize");
					this.OnIndexSizeChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Unused", DbType="Decimal(18,0)")]
		public System.Nullable<decimal> Unused
		{
			get
			{
				return this._Unused;
			}
			set
			{
				if ((this._Unused != value))
				{
					this.OnUnusedChanging(value);
					this.SendPropertyChanging();
					this._Unused = value;
					this.SendPropertyChanged("Unused");
					this.OnUnusedChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Table_Column", Storage="_Columns", ThisKey="TableID", OtherKey="TableId")]
		public EntitySet<Column> Columns
		{
			get
			{
				return this._Columns;
			}
			set
			{
				this._Columns.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Table_Index", Storage="_Indexes", ThisKey="TableID", OtherKey="TableID")]
		public EntitySet<Index> Indexes
		{
			get
			{
				return this._Indexes;
			}
			set
			{
				this._Indexes.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Database_Table", Storage="_Database", ThisKey="DatabaseID", OtherKey="DatabaseID", IsForeignKey=true)]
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
						previousValue.Tables.Remove(this);
					}
					this._Database.Entity = value;
					if ((value != null))
					{
						value.Tables.Add(this);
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
		
		private void attach_Columns(Column entity)
		{
			this.SendPropertyChanging();
			entity.Table = this;
		}
		
		private void detach_Columns(Column entity)
		{
			this.SendPropertyChanging();
			entity.Table = null;
		}
		
		private void attach_Indexes(Index entity)
		{
			this.SendPropertyChanging();
			entity.Table = this;
		}
		
		private void detach_Indexes(Index entity)
		{
			this.SendPropertyChanging();
			entity.Table = null;
		}
	}
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.RecommendationIssueType")]
	public partial class RecommendationIssueType : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _RecommendationId;
		
		private int _IssueTypeId;
		
		private System.Nullable<int> _Order;
		
		private EntityRef<IssueType> _IssueType;
		
		private EntityRef<Recommendation> _Recommendation;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnRecommendationIdChanging(int value);
    partial void OnRecommendationIdChanged();
    partial void OnIssueTypeIdChanging(int value);
    partial void OnIssueTypeIdChanged();
    partial void OnOrderChanging(System.Nullable<int> value);
    partial void OnOrderChanged();
    #endregion
		
		public RecommendationIssueType()
		{
			this._IssueType = default(EntityRef<IssueType>);
			this._Recommendation = default(EntityRef<Recommendation>);
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecommendationId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int RecommendationId
		{
			get
			{
				return this._RecommendationId;
			}
			set
			{
				if ((this._RecommendationId != value))
				{
					if (this._Recommendation.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnRecommendationIdChanging(value);
					this.SendPropertyChanging();
					this._RecommendationId = value;
					this.SendPropertyChanged("RecommendationId");
					this.OnRecommendationIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IssueTypeId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int IssueTypeId
		{
			get
			{
				return this._IssueTypeId;
			}
			set
			{
				if ((this._IssueTypeId != value))
				{
					if (this._IssueType.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.OnIssueTypeIdChanging(value);
					this.SendPropertyChanging();
					this._IssueTypeId = value;
					this.SendPropertyChanged("IssueTypeId");
					this.OnIssueTypeIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Name="[Order]", Storage="_Order", DbType="Int")]
		public System.Nullable<int> Order
		{
			get
			{
				return this._Order;
			}
			set
			{
				if ((this._Order != value))
				{
					this.OnOrderChanging(value);
					this.SendPropertyChanging();
					this._Order = value;
					this.SendPropertyChanged("Order");
					this.OnOrderChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="IssueType_RecommendationIssueType", Storage="_IssueType", ThisKey="IssueTypeId", OtherKey="IssueTypeId", IsForeignKey=true)]
		public IssueType IssueType
		{
			get
			{
				return this._IssueType.Entity;
			}
			set
			{
				IssueType previousValue = this._IssueType.Entity;
				if (((previousValue != value) 
							|| (this._IssueType.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._IssueType.Entity = null;
						previousValue.RecommendationIssueTypes.Remove(this);
					}
					this._IssueType.Entity = value;
					if ((value != null))
					{
						value.RecommendationIssueTypes.Add(this);
						this._IssueTypeId = value.IssueTypeId;
					}
					else
					{
						this._IssueTypeId = default(int);
					}
					this.SendPropertyChanged("IssueType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Recommendation_RecommendationIssueType", Storage="_Recommendation", ThisKey="RecommendationId", OtherKey="RecommendationId", IsForeignKey=true)]
		public Recommendation Recommendation
		{
			get
			{
				return this._Recommendation.Entity;
			}
			set
			{
				Recommendation previousValue = this._Recommendation.Entity;
				if (((previousValue != value) 
							|| (this._Recommendation.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Recommendation.Entity = null;
						previousValue.RecommendationIssueTypes.Remove(this);
					}
					this._Recommendation.Entity = value;
					if ((value != null))
					{
						value.RecommendationIssueTypes.Add(this);
						this._RecommendationId = value.RecommendationId;
					}
					else
					{
						this._RecommendationId = default(int);
					}
					this.SendPropertyChanged("Recommendation");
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
	
	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.Recommendation")]
	public partial class Recommendation : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _RecommendationId;
		
		private string _Description;
		
		private string _HowToTitle;
		
		private string _HowToUrl;
		
		private EntitySet<RecommendationIssueType> _RecommendationIssueTypes;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(System.Data.Linq.ChangeAction action);
    partial void OnCreated();
    partial void OnRecommendationIdChanging(int value);
    partial void OnRecommendationIdChanged();
    partial void OnDescriptionChanging(string value);
    partial void OnDescriptionChanged();
    partial void OnHowToTitleChanging(string value);
    partial void OnHowToTitleChanged();
    partial void OnHowToUrlChanging(string value);
    partial void OnHowToUrlChanged();
    #endregion
		
		public Recommendation()
		{
			this._RecommendationIssueTypes = new EntitySet<RecommendationIssueType>(new Action<RecommendationIssueType>(this.attach_RecommendationIssueTypes), new Action<RecommendationIssueType>(this.detach_RecommendationIssueTypes));
			OnCreated();
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_RecommendationId", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int RecommendationId
		{
			get
			{
				return this._RecommendationId;
			}
			set
			{
				if ((this._RecommendationId != value))
				{
					this.OnRecommendationIdChanging(value);
					this.SendPropertyChanging();
					this._RecommendationId = value;
					this.SendPropertyChanged("RecommendationId");
					this.OnRecommendationIdChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Description", DbType="VarChar(255)")]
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HowToTitle", DbType="VarChar(255)")]
		public string HowToTitle
		{
			get
			{
				return this._HowToTitle;
			}
			set
			{
				if ((this._HowToTitle != value))
				{
					this.OnHowToTitleChanging(value);
					this.SendPropertyChanging();
					this._HowToTitle = value;
					this.SendPropertyChanged("HowToTitle");
					this.OnHowToTitleChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_HowToUrl", DbType="VarChar(255)")]
		public string HowToUrl
		{
			get
			{
				return this._HowToUrl;
			}
			set
			{
				if ((this._HowToUrl != value))
				{
					this.OnHowToUrlChanging(value);
					this.SendPropertyChanging();
					this._HowToUrl = value;
					this.SendPropertyChanged("HowToUrl");
					this.OnHowToUrlChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Recommendation_RecommendationIssueType", Storage="_RecommendationIssueTypes", ThisKey="RecommendationId", OtherKey="RecommendationId")]
		public EntitySet<RecommendationIssueType> RecommendationIssueTypes
		{
			get
			{
				return this._RecommendationIssueTypes;
			}
			set
			{
				this._RecommendationIssueTypes.Assign(value);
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
		
		private void attach_RecommendationIssueTypes(RecommendationIssueType entity)
		{
			this.SendPropertyChanging();
			entity.Recommendation = this;
		}
		
		private void detach_RecommendationIssueTypes(RecommendationIssueType entity)
		{
			this.SendPropertyChanging();
			entity.Recommendation = null;
		}
	}
}
#pragma warning restore 1591
