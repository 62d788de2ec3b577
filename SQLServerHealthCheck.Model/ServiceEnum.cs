namespace SQLServerHealthCheck.Model
{
	/// <summary>
	/// Service type numbers stored in Service.ServiceTypeID; they follow the WMI service types.
	/// </summary>
	public enum ServiceEnum
	{
		SQLServer = 1
	}
}
