namespace ZenviVexAdminModels.ResponseModel
{
    /// <summary>
    /// The answer of every service call, serialized to JSON. Data is itself a JSON string.
    /// </summary>
    public class ResponseModel
    {
        public bool IsSuccess { get; set; }
        public string ErrorMessage { get; set; }
        public string SuccessMessage { get; set; }
        public string Data { get; set; }
    }
}
