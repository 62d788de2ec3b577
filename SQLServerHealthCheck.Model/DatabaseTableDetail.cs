/*
 * Maps one row of dbo.DatabaseTableDetail for LINQ to SQL. Each row is a table name that belongs
 * to one Database row, and it holds the IndexFragmentationDetail rows that point at it. Every
 * setter raises PropertyChanging before writing and PropertyChanged after, and only when the value
 * differs, so a DataContext can track edits. The DatabaseID column and the Database reference are
 * kept in step: assigning Database copies its key and updates that database's DatabaseTableDetails
 * collection. The child set's attach and detach callbacks set each IndexFragmentationDetail's back
 * reference.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.DatabaseTableDetail")]
	public class DatabaseTableDetail : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		/// <summary>
		/// One shared args object with an empty property name is passed on every PropertyChanging,
		/// so listeners learn only that something in this entity is about to change.
		/// </summary>
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _DatabaseTableDetailID;
		
		private int _DatabaseID;
		
		private string _TableName;
		
		private EntitySet<IndexFragmentationDetail> _IndexFragmentationDetails;
		
		private EntityRef<Database> _Database;
		
		public DatabaseTableDetail()
		{
			// The set calls attach_IndexFragmentationDetails and detach_IndexFragmentationDetails
			// when items are added or removed, which keeps each child's DatabaseTableDetail
			// reference matching the collection.
			this._IndexFragmentationDetails = new EntitySet<IndexFragmentationDetail>(new Action<IndexFragmentationDetail>(this.attach_IndexFragmentationDetails), new Action<IndexFragmentationDetail>(this.detach_IndexFragmentationDetails));
			this._Database = default(EntityRef<Database>);
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseTableDetailID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int DatabaseTableDetailID
		{
			get
			{
				return this._DatabaseTableDetailID;
			}
			set
			{
				if ((this._DatabaseTableDetailID != value))
				{
					this.SendPropertyChanging();
					this._DatabaseTableDetailID = value;
					this.SendPropertyChanged("DatabaseTableDetailID");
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
					// Once a Database has been loaded or assigned, the key may only change through
					// the Database property; setting it here then throws, so the two cannot
					// disagree.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TableName", DbType="VarChar(200)")]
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
					this.SendPropertyChanging();
					this._TableName = value;
					this.SendPropertyChanged("TableName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DatabaseTableDetail_IndexFragmentationDetail", Storage="_IndexFragmentationDetails", ThisKey="DatabaseTableDetailID", OtherKey="DatabaseTableDetailID")]
		public EntitySet<IndexFragmentationDetail> IndexFragmentationDetails
		{
			get
			{
				return this._IndexFragmentationDetails;
			}
			set
			{
				this._IndexFragmentationDetails.Assign(value);
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Database_DatabaseTableDetail", Storage="_Database", ThisKey="DatabaseID", OtherKey="DatabaseID", IsForeignKey=true)]
		public Database Database
		{
			get
			{
				return this._Database.Entity;
			}
			set
			{
				// Runs when the target differs or the reference was never loaded or assigned, so
				// even a first assignment of null is recorded. Example: moving from database A to
				// B with DatabaseID 7 clears the reference, removes this row from A's list, sets
				// B, adds this row to B's list and stores 7. Assigning null stores 0. Only the
				// "Database" change is raised, not DatabaseID.
				Database previousValue = this._Database.Entity;
				if (((previousValue != value) 
							|| (this._Database.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Database.Entity = null;
						previousValue.DatabaseTableDetails.Remove(this);
					}
					this._Database.Entity = value;
					if ((value != null))
					{
						value.DatabaseTableDetails.Add(this);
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
		
		private void attach_IndexFragmentationDetails(IndexFragmentationDetail entity)
		{
			this.SendPropertyChanging();
			entity.DatabaseTableDetail = this;
		}
		
		private void detach_IndexFragmentationDetails(IndexFragmentationDetail entity)
		{
			this.SendPropertyChanging();
			entity.DatabaseTableDetail = null;
		}
	}
}
#pragma warning restore 1591
