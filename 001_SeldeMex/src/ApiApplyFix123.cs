using System.Runtime.CompilerServices;
using Windows.Data.Json;

namespace SeldeMex
{
    /// <summary>
    /// Calls the endpoint by name with no body fields of its own and no local handling of a 200
    /// response.
    /// </summary>
    public class ApiApplyFix123 : ApiBase
    {
        #region Public methods

        [MethodImpl(MethodImplOptions.NoInlining)]
        public ApiApplyFix123(Instance inst) : base(inst)
        {
            this.ApiName = "AdHocFix_1_2_3";
        }

        #endregion Public methods
    }
}
