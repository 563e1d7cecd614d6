namespace Intersoft.Crosslight
{
    /// <summary>
    /// A validation error reported by an item through INotifyDataErrorInfo.
    /// </summary>
    public class ValidationResult
    {
        public ValidationResult(string errorMessage)
        {
            this.ErrorMessage = errorMessage;
        }

        public string ErrorMessage { get; private set; }
    }
}
