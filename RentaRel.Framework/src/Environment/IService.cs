/*
 * Contract for a service that is started with StartService and stopped with StopService.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Primitives;
using RentaRel.Framework.Composition.Configuration;

namespace RentaRel.Framework.Environment
{
	public interface IService
	{
		void StartService();
		void StopService();
	}
}
