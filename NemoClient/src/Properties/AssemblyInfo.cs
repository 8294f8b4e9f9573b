using System.Reflection;

// AppPathUtils builds the app-data folder from the company name; log4net reads its settings from App.config.
[assembly: AssemblyCompany("evsalio")]
[assembly: log4net.Config.XmlConfigurator(Watch = true)]
