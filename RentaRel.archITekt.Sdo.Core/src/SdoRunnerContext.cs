/*
 * Gathers what one SDO run needs into get-only properties: the DTO, execution host, input and
 * output record specs, aggregates, general definition and current processing context.
 */
using System.Collections.Generic;
using System.Linq;
using RentaRel.archITekt.Sdo.Api.Aggregates;
using VTS2.Base.Data;

namespace RentaRel.archITekt.Sdo.Core
{
    public class SdoRunnerContext
    {
        public SdoRunnerContext(object dto, ISdoExecutionHost host, RecordSpec inputSchema, RecordSpec outputSchema, IEnumerable<AggregateDescription> aggregates, SdoGeneralDefinition sdoGeneralDefinition, ICurrentProcessingContext processingContext)
        {
            InputSchema = inputSchema;
            OutputSchema = outputSchema;
            SdoGeneralDefinition = sdoGeneralDefinition;
            ProcessingContext = processingContext;
            // Copies the aggregates into a list here, so later changes to the source sequence are
            // not seen, and a null sequence throws at construction.
            Aggregates = aggregates.ToList();
            Dto = dto;
            Host = host;
        }
        public RecordSpec InputSchema { get; }
        public RecordSpec OutputSchema { get;}
        public ISdoExecutionHost Host { get;  }
        public object Dto { get; }
        public SdoGeneralDefinition SdoGeneralDefinition { get; }
        public IReadOnlyCollection<AggregateDescription> Aggregates { get; }
        public ICurrentProcessingContext ProcessingContext { get; }
        
    }

}
