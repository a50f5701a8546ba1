/*
 * Process entry point that hands one draw-simulator service instance to the Windows service
 * control manager.
 */
using System.ServiceProcess;
using System.Configuration.Install;

namespace TorleVik
{
    static class Program
    {
        static void Main()
        {
            ServiceBase[] ServicesToRun = new ServiceBase[] 
			{ 
				new sKash_DrawSimulator() 
			};
            ServiceBase.Run(ServicesToRun);
        }
    }
}
