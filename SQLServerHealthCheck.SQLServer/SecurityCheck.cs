/*
 * Declares an internal class with no members, so it adds no behaviour.
 */
namespace SQLServerHealthCheck.SQLServer
{
    class SecurityCheck
    {




    }
}
