/*
 * Sets only the API name "getBaseIndex"; it sends no fields of its own and leaves request building
 * and response handling to ApiBase.
 */
namespace SeldeMex
{
    public class ApiGetBaseIndex : ApiBase
    {
        [System.Runtime.CompilerServices.MethodImpl(System.Runtime.CompilerServices.MethodImplOptions.NoInlining)]
        public ApiGetBaseIndex(Instance inst) : base(inst) { ApiName = "getBaseIndex"; }
    }
}
