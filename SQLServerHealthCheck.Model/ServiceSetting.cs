/*
 * Maps one row of dbo.ServiceSetting for LINQ to SQL: an identity key and the ServiceId of its
 * Service, kept both as the column and as an entity reference. Setters raise PropertyChanging
 * before and PropertyChanged after a real change. Assigning Service moves this row between
 * services' ServiceSettings collections and copies the new ServiceID.
 */
#pragma warning disable 1591

namespace SQLServerHealthCheck.Model
{
	using System.Data.Linq;
	using System.Data.Linq.Mapping;
	using System.ComponentModel;
	using System;

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServiceSetting")]
	public class ServiceSetting : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ServiceSettingID;
		
		private int _ServiceId;
		
		private EntityRef<Service> _Service;
		
		public ServiceSetting()
		{
			this._Service = default(EntityRef<Service>);
		}
		
		/// <summary>
		/// The server assigns the identity, and AutoSync.OnInsert reads it back into this property
		/// after the insert.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceSettingID", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
		public int ServiceSettingID
		{
			get
			{
				return this._ServiceSettingID;
			}
			set
			{
				if ((this._ServiceSettingID != value))
				{
					this.SendPropertyChanging();
					this._ServiceSettingID = value;
					this.SendPropertyChanged("ServiceSettingID");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServiceId", DbType="Int NOT NULL")]
		public int ServiceId
		{
			get
			{
				return this._ServiceId;
			}
			set
			{
				if ((this._ServiceId != value))
				{
					// Once Service has been loaded or assigned, the key may only change through
					// Service; setting it here then throws.
					if (this._Service.HasLoadedOrAssignedValue)
					{
						throw new System.Data.Linq.ForeignKeyReferenceAlreadyHasValueException();
					}
					this.SendPropertyChanging();
					this._ServiceId = value;
					this.SendPropertyChanged("ServiceId");
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Service_ServiceSetting", Storage="_Service", ThisKey="ServiceId", OtherKey="ServiceID", IsForeignKey=true)]
		public Service Service
		{
			get
			{
				return this._Service.Entity;
			}
			set
			{
				Service previousValue = this._Service.Entity;
				// Runs on a different target or on a reference never loaded or assigned. The old
				// reference is cleared before Remove and the new one set before Add, so an
				// assignment back onto this property finds nothing to change.
				if (((previousValue != value) 
							|| (this._Service.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						this._Service.Entity = null;
						previousValue.ServiceSettings.Remove(this);
					}
					this._Service.Entity = value;
					if ((value != null))
					{
						value.ServiceSettings.Add(this);
						this._ServiceId = value.ServiceID;
					}
					else
					{
						// A null service resets the key to 0.
						this._ServiceId = default(int);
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
