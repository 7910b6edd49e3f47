/*
 * Writes one info line to the given log when constructed.
 */
using log4net;

namespace Meltara.CloudMounter.Ui
{
	public class VerbService
	{
		public VerbService(ILog log)
		{
			log.Info("Verb service started");
		}
	}
}
