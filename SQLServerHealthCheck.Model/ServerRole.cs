/*
 * Maps a LINQ to SQL entity to the dbo.ServerRole table, with an identity key, a name column and a
 * one-to-many link to LoginServerRole rows. Each setter raises PropertyChanging before storing and
 * PropertyChanged after, and only when the value differs, so a listening change tracker can record
 * the old state first. The child collection calls back into the attach and detach handlers, so
 * each added or removed LoginServerRole has its ServerRole reference set or cleared.
 */
namespace SQLServerHealthCheck.Model {
    using System.Data.Linq;
    using System.Data.Linq.Mapping;
    using System.Data;
    using System.Linq.Expressions;
    using System.ComponentModel;
    using System;

    [global::System.Data.Linq.Mapping.TableAttribute(Name="dbo.ServerRole")]
    public class ServerRole : INotifyPropertyChanging, INotifyPropertyChanged
    {
        
        /// <summary>
        /// One shared instance with an empty property name is reused for every changing
        /// notification, so listeners are not told which property is about to change.
        /// </summary>
        private static PropertyChangingEventArgs emptyChangingEventArgs = new PropertyChangingEventArgs(String.Empty);
        
        private int _ServerRoleId;
        
        private string _Name;
        
        private EntitySet<LoginServerRole> _LoginServerRoles;

        public ServerRole()
        {
            // These callbacks run when items are added to or removed from the set, keeping the
            // child side of the association in step.
            this._LoginServerRoles = new EntitySet<LoginServerRole>(new Action<LoginServerRole>(this.attach_LoginServerRoles), new Action<LoginServerRole>(this.detach_LoginServerRoles));
        }
        
        /// <summary>
        /// The database fills this identity value, and AutoSync.OnInsert reads it back after an
        /// insert.
        /// </summary>
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_ServerRoleId", AutoSync=AutoSync.OnInsert, DbType="Int NOT NULL IDENTITY", IsPrimaryKey=true, IsDbGenerated=true)]
        public int ServerRoleId
        {
            get
            {
                return this._ServerRoleId;
            }
            set
            {
                if ((this._ServerRoleId != value))
                {
                    this.SendPropertyChanging();
                    this._ServerRoleId = value;
                    this.SendPropertyChanged("ServerRoleId");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.ColumnAttribute(Storage="_Name", DbType="VarChar(200)")]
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
                    this.SendPropertyChanging();
                    this._Name = value;
                    this.SendPropertyChanged("Name");
                }
            }
        }
        
        [global::System.Data.Linq.Mapping.AssociationAttribute(Name="ServerRole_LoginServerRole", Storage="_LoginServerRoles", ThisKey="ServerRoleId", OtherKey="ServerRoleId")]
        public EntitySet<LoginServerRole> LoginServerRoles
        {
            get
            {
                return this._LoginServerRoles;
            }
            set
            {
                // Assign replaces the set's contents rather than the set instance, so the attach
                // and detach callbacks stay wired.
                this._LoginServerRoles.Assign(value);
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
        
        private void attach_LoginServerRoles(LoginServerRole entity)
        {
            // Signals a pending change on this role before the child's back-reference is pointed
            // here.
            this.SendPropertyChanging();
            entity.ServerRole = this;
        }
        
        private void detach_LoginServerRoles(LoginServerRole entity)
        {
            this.SendPropertyChanging();
            // Clearing the back-reference detaches the child from this role when it leaves the
            // set.
            entity.ServerRole = null;
        }
    }
}
