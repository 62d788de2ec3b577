/*
 * Maps one row of dbo.SQLAgentJobDetails for LINQ to SQL: the name, enabled flag, last run status,
 * category, last run time and duration of one SQL Agent job, tied to one Service. Every setter
 * compares first and, only on a change, raises PropertyChanging, writes the field and raises
 * PropertyChanged, giving a DataContext the old values to track. The owning service is kept both
 * as ServiceID and as an entity reference. Assigning the reference updates the old and new
 * services' SQLAgentJobDetails collections and copies the key.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.SQLAgentJobDetails")]
	public class SQLAgentJobDetails : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _SQLAgentJobDetailsID;
		
		private int _ServiceID;
		
		private string _JobName;
		
		/// <summary>
		/// Enabled, LastRunStatus and LastRunDateTime are stored as VarChar text rather than bit or
		/// datetime, so any comparison or ordering on them is textual.
		/// </summary>
		private string _Enabled;
		
		private string _LastRunStatus;
		
		private string _Category;
		
		private string _LastRunDateTime;
		
		/// <summary>
		/// Nullable, matching the nullable Int column; null means no duration was stored.
		/// </summary>
		private System.Nullable<int> _Duration;
		
		private EntityRef<Service> _Service;
		
		public SQLAgentJobDetails()
		{
			this._Service = default(EntityRef<Service>);
		}
		
		/// <summary>
		/// The server assigns the identity, and AutoSync.OnInsert reads it back into this property
		/// after the insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_SQLAgentJobDetailsID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int SQLAgentJobDetailsID
		{
			get
			{
				return this._SQLAgentJobDetailsID;
			}
			set
			{
				if ((this._SQLAgentJobDetailsID != value))
				{
					this.SendPropertyChanging();
					this._SQLAgentJobDetailsID = value;
					this.SendPropertyChanged("SQLAgentJobDetailsID");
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
					// Once Service has been loaded or assigned, the key may only change through
					// Service; setting it here then throws.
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
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_JobName", DbType="VarChar(200)")]
		public string JobName
		{
			get
			{
				return this._JobName;
			}
			set
			{
				if ((this._JobName != value))
				{
					this.SendPropertyChanging();
					this._JobName = value;
					this.SendPropertyChanged("JobName");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Enabled", DbType="VarChar(20)")]
		public string Enabled
		{
			get
			{
				return this._Enabled;
			}
			set
			{
				if ((this._Enabled != value))
				{
					this.SendPropertyChanging();
					this._Enabled = value;
					this.SendPropertyChanged("Enabled");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastRunStatus", DbType="VarChar(20)")]
		public string LastRunStatus
		{
			get
			{
				return this._LastRunStatus;
			}
			set
			{
				if ((this._LastRunStatus != value))
				{
					this.SendPropertyChanging();
					this._LastRunStatus = value;
					this.SendPropertyChanged("LastRunStatus");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Category", DbType="VarChar(200)")]
		public string Category
		{
			get
			{
				return this._Category;
			}
			set
			{
				if ((this._Category != value))
				{
					this.SendPropertyChanging();
					this._Category = value;
					this.SendPropertyChanged("Category");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_LastRunDateTime", DbType="VarChar(50)")]
		public string LastRunDateTime
		{
			get
			{
				return this._LastRunDateTime;
			}
			set
			{
				if ((this._LastRunDateTime != value))
				{
					this.SendPropertyChanging();
					this._LastRunDateTime = value;
					this.SendPropertyChanged("LastRunDateTime");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Duration", DbType="Int")]
		public System.Nullable<int> Duration
		{
			get
			{
				return this._Duration;
			}
			set
			{
				// Lifted comparison on int?: null to null is no change, while null to 0 is a
				// change.
				if ((this._Duration != value))
				{
					this.SendPropertyChanging();
					this._Duration = value;
					this.SendPropertyChanged("Duration");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_SQLAgentJobDetails", Storage="_Service", ThisKey="ServiceID", OtherKey="ServiceID", IsForeignKey=true)]
		public Service Service
		{
			get
			{
				return this._Service.Entity;
			}
			set
			{
				Service previousValue = this._Service.Entity;
				// Proceeds when the service differs or the reference was never loaded or assigned,
				// so even a first null assignment is recorded.
				if (((previousValue != value) 
							|| (this._Service.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove and the new one is set before
						// Add. A callback that assigns Service back therefore meets the equality
						// test and returns without recursing.
						this._Service.Entity = null;
						previousValue.SQLAgentJobDetails.Remove(this);
					}
					this._Service.Entity = value;
					if ((value != null))
					{
						value.SQLAgentJobDetails.Add(this);
						// Example: assigning a service whose ServiceID is 5 stores 5 here, and
						// assigning null stores 0. Only the "Service" change is raised for this
						// key update.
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
	}
}
#pragma warning restore 1591
