using System.Collections.Generic;
using System.Net;

namespace CashRegisterInterface.Entities.Parameters
{
    /// <summary>
    /// What every provider operation and API action answers: an HTTP status (OK unless set), an
    /// optional result, and the messages that explain a refusal or an error.
    /// </summary>
    public class ApiResult
    {
        public HttpStatusCode status { get; set; } = HttpStatusCode.OK;
        public object result { get; set; }
        public List<Validation> valid { get; set; } = new List<Validation>();
    }

    public class Validation
    {
        public string value { get; set; }
        public string code { get; set; }
    }
}
