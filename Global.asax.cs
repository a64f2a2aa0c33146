namespace BBMASTER.WEB
{
    public class Global : System.Web.HttpApplication
    {
    }
}

namespace ASP
{
    // The application class that ASP.NET generates from Global.asax; bin/App_global.asax.compiled
    // registers it with the host.
    public class global_asax : global::BBMASTER.WEB.Global
    {
    }
}
