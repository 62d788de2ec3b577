/*
 * Maps one row of dbo.ServerDrive, keyed by the pair ServerID and Drive, and raises change events
 * in the same order as the other entities. The parent Server is held in an EntityRef, and setting
 * it removes this drive from the old parent's ServerDrives, adds it to the new one and copies the
 * key. After the reference has been loaded or assigned, setting ServerID directly throws, so a
 * drive is moved to another server only through the Server property.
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

	[global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerDrive")]
	public partial class ServerDrive : INotifyPropertyChanging, INotifyPropertyChanged
	{
		
		private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
		
		private int _ServerID;
		
		private char _Drive;
		
		private System.Nullable<decimal> _FreeSpaceInGB;
		
		private System.Nullable<decimal> _TotalSpaceInGB;
		
		/// <summary>
		/// Empty until a Server is assigned or loaded; HasLoadedOrAssignedValue stays false until
		/// then.
		/// </summary>
		private EntityRef<Server> _Server;
		
    #region Extensibility Method Definitions
    partial void OnLoaded();
    partial void OnValidate(ChangeAction action);
    partial void OnCreated();
    partial void OnServerIDChanging(int value);
    partial void OnServerIDChanged();
    partial void OnDriveChanging(char value);
    partial void OnDriveChanged();
    partial void OnFreeSpaceInGBChanging(System.Nullable<decimal> value);
    partial void OnFreeSpaceInGBChanged();
    partial void OnTotalSpaceInGBChanging(System.Nullable<decimal> value);
    partial void OnTotalSpaceInGBChanged();
    #endregion
		
		public ServerDrive()
		{
			this._Server = default(EntityRef<Server>);
			OnCreated();
		}
		
		/// <summary>
		/// One half of a composite key; a server can have one row per drive letter.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerID", DbType="Int NOT NULL", IsPrimaryKey=true)]
		public int ServerID
		{
			get
			{
				return this._ServerID;
			}
			set
			{
				if ((this._ServerID != value))
				{
					// Once Server has been loaded or assigned, the key follows that reference, so
					// a direct change is refused with ForeignKeyReferenceAlreadyHasValueException.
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
		
		/// <summary>
		/// The other half of the key, stored as a single character column.
		/// </summary>
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Drive", DbType="Char(1) NOT NULL", IsPrimaryKey=true)]
		public char Drive
		{
			get
			{
				return this._Drive;
			}
			set
			{
				if ((this._Drive != value))
				{
					this.OnDriveChanging(value);
					this.SendPropertyChanging();
					this._Drive = value;
					this.SendPropertyChanged("Drive");
					this.OnDriveChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_FreeSpaceInGB", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> FreeSpaceInGB
		{
			get
			{
				return this._FreeSpaceInGB;
			}
			set
			{
				if ((this._FreeSpaceInGB != value))
				{
					this.OnFreeSpaceInGBChanging(value);
					this.SendPropertyChanging();
					this._FreeSpaceInGB = value;
					this.SendPropertyChanged("FreeSpaceInGB");
					this.OnFreeSpaceInGBChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_TotalSpaceInGB", DbType="Decimal(18,2)")]
		public System.Nullable<decimal> TotalSpaceInGB
		{
			get
			{
				return this._TotalSpaceInGB;
			}
			set
			{
				if ((this._TotalSpaceInGB != value))
				{
					this.OnTotalSpaceInGBChanging(value);
					this.SendPropertyChanging();
					this._TotalSpaceInGB = value;
					this.SendPropertyChanged("TotalSpaceInGB");
					this.OnTotalSpaceInGBChanged();
				}
			}
		}
		
		[global::System.Data.Linq.Mapping.AssociationAttribute(Name="Server_ServerDrive", Storage="_Server", ThisKey="ServerID", OtherKey="ServerID", IsForeignKey=true)]
		public Server Server
		{
			get
			{
				return this._Server.Entity;
			}
			set
			{
				Server previousValue = this._Server.Entity;
				// The second test lets the first assignment run even when previousValue equals
				// value, for example null on a new drive, so assigning null still marks the
				// reference as assigned.
				if (((previousValue != value) 
							|| (this._Server.HasLoadedOrAssignedValue == false)))
				{
					this.SendPropertyChanging();
					if ((previousValue != null))
					{
						// The reference is cleared before Remove. Remove calls the old parent's
						// detach callback, which sets Server to null; that nested call finds null
						// equal to null on an assigned reference and returns without recursing.
						this._Server.Entity = null;
						previousValue.ServerDrives.Remove(this);
					}
					this._Server.Entity = value;
					if ((value != null))
					{
						// Add calls the parent's attach callback, which sets Server to value
						// again; that nested call finds the same value already assigned and does
						// nothing.
						value.ServerDrives.Add(this);
						// The field is written directly because the ServerID setter would throw
						// now that the reference is assigned; no ServerID change events are
						// raised.
						this._ServerID = value.ServerID;
					}
					else
					{
						// With no parent, the non-nullable key drops to 0.
						this._ServerID = default(int);
					}
					this.SendPropertyChanged("Server");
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
