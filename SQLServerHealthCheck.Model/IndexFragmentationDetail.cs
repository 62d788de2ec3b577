/*
 * Maps one row of dbo.IndexFragmentationDetail for LINQ to SQL: the name, type, size, statistics
 * date, fragmentation and recommendation text of one index, owned by one DatabaseTableDetail.
 * Every setter raises PropertyChanging before writing and PropertyChanged after, and only on a
 * real change, so a DataContext can keep the old values. The owner is held both as the
 * DatabaseTableDetailID column and as an entity reference. The reference setter moves this row
 * between owners' IndexFragmentationDetails sets and copies the owner's key into the column.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.IndexFragmentationDetail")]
	public class IndexFragmentationDetail : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _IndexFragmentationDetailID;
		
		private int _DatabaseTableDetailID;
		
		private string _IndexName;
		
		private string _IndexType;
		
		private string _IndexSize;
		
		private System.Nullable<System.DateTime> _Statistics_LastUpdatedDate;
		
		private string _Fragmentation;
		
		private string _Recommendation;
		
		private EntityRef<DatabaseTableDetail> _DatabaseTableDetail;
		
		public IndexFragmentationDetail()
		{
			this._DatabaseTableDetail = default(EntityRef<DatabaseTableDetail>);
		}
		
		/// <summary>
		/// The server assigns the identity, and AutoSync.OnInsert reads it back into this property
		/// after the insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexFragmentationDetailID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int IndexFragmentationDetailID
		{
			get
			{
				return this._IndexFragmentationDetailID;
			}
			set
			{
				if ((this._IndexFragmentationDetailID != value))
				{
					this.SendPropertyChanging();
					this._IndexFragmentationDetailID = value;
					this.SendPropertyChanged("IndexFragmentationDetailID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_DatabaseTableDetailID", DbType="Int NOT NULL")]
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
					// After the reference has been loaded or assigned, changing the key here
					// throws; change the owner through DatabaseTableDetail instead so key and
					// reference cannot diverge.
					if (this._DatabaseTableDetail.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._DatabaseTableDetailID = value;
					this.SendPropertyChanged("DatabaseTableDetailID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexName", DbType="VarChar(200)")]
		public string IndexName
		{
			get
			{
				return this._IndexName;
			}
			set
			{
				if ((this._IndexName != value))
				{
					this.SendPropertyChanging();
					this._IndexName = value;
					this.SendPropertyChanged("IndexName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexType", DbType="VarChar(100)")]
		public string IndexType
		{
			get
			{
				return this._IndexType;
			}
			set
			{
				if ((this._IndexType != value))
				{
					this.SendPropertyChanging();
					this._IndexType = value;
					this.SendPropertyChanged("IndexType");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_IndexSize", DbType="VarChar(50)")]
		public string IndexSize
		{
			get
			{
				return this._IndexSize;
			}
			set
			{
				if ((this._IndexSize != value))
				{
					this.SendPropertyChanging();
					this._IndexSize = value;
					this.SendPropertyChanged("IndexSize");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Statistics_LastUpdatedDate", DbType="DateTime")]
		public System.Nullable<System.DateTime> Statistics_LastUpdatedDate
		{
			get
			{
				return this._Statistics_LastUpdatedDate;
			}
			set
			{
				// Nullable comparison: null to null counts as no change, and null to any date
				// counts as a change.
				if ((this._Statistics_LastUpdatedDate != value))
				{
					this.SendPropertyChanging();
					this._Statistics_LastUpdatedDate = value;
					this.SendPropertyChanged("Statistics_LastUpdatedDate");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Fragmentation", DbType="VarChar(50)")]
		public string Fragmentation
		{
			get
			{
				return this._Fragmentation;
			}
			set
			{
				if ((this._Fragmentation != value))
				{
					this.SendPropertyChanging();
					this._Fragmentation = value;
					this.SendPropertyChanged("Fragmentation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Recommendation", DbType="VarChar(100)")]
		public string Recommendation
		{
			get
			{
				return this._Recommendation;
			}
			set
			{
				if ((this._Recommendation != value))
				{
					this.SendPropertyChanging();
					this._Recommendation = value;
					this.SendPropertyChanged("Recommendation");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="DatabaseTableDetail_IndexFragmentationDetail", Storage="_DatabaseTableDetail", ThisKey="DatabaseTableDetailID", OtherKey="DatabaseTableDetailID", IsForeignKey=true)]
		public DatabaseTableDetail DatabaseTableDetail
		{
			get
			{
				return this._DatabaseTableDetail.Entity;
			}
			set
			{
				DatabaseTableDetail previousValue = this._DatabaseTableDetail.Entity;
				// The second test lets a first assignment, even of null, go through and mark the
				// reference as assigned.
				if (((previousValue != value) 
							|| (this._DatabaseTableDetail.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. The old owner's detach callback
						// then sets this property to null, which already matches, so the setter's
						// test fails and it returns at once instead of looping.
						this._DatabaseTableDetail.Entity = null;
						previousValue.IndexFragmentationDetails.Remove(this);
					}
					// The new owner is stored before Add for the same reason: its attach callback
					// assigns this property to that owner, which now matches and does nothing. The
					// owner's key is then copied, so owner 12 gives column 12 and a null owner
					// gives 0. No DatabaseTableDetailID change is raised for this copy.
					this._DatabaseTableDetail.Entity = value;
					if ((value != null))
					{
						value.IndexFragmentationDetails.Add(this);
						this._DatabaseTableDetailID = value.DatabaseTableDetailID;
					}
					else
					{
						this._DatabaseTableDetailID = default(int);
					}
					this.SendPropertyChanged("DatabaseTableDetail");
				}
			}
		}
		
		public event PropertyChangingEventHandler PropertyChanging;
		
		public event PropertyChangedEventHandler PropertyChanged;
		
		/// <summary>
		/// Raised before each field write, with no property name, so a change tracker can snapshot
		/// the row before it changes.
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
	}
}
#pragma warning restore 1591
