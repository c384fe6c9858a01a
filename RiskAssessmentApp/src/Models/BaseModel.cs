/*
 * Base types for the models. BaseModel raises PropertyChanged for data binding, request models
 * turn themselves into JSON with Newtonsoft, and response models carry outcome fields that are
 * kept out of JSON.
 */
namespace RiskAssessmentApp.Models
{
    using Xamarin.Forms.Internals;

    public class BaseModel : System.ComponentModel.INotifyPropertyChanged
    {
        protected void RaisePropertyChanged(string property)
        {
            if (PropertyChanged != null)
            {
                PropertyChanged(this, new System.ComponentModel.PropertyChangedEventArgs(property));
            }
        }

        /// <summary>
        /// Takes the property name from a lambda such as () =&gt; Status. If the body is not a
        /// member access, memberExpression is null and the next line throws.
        /// </summary>
        protected void RaisePropertyChanged<T>(System.Linq.Expressions.Expression<System.Func<T>> propertyExpression)
        {
            var memberExpression = propertyExpression.Body as System.Linq.Expressions.MemberExpression;
            this.RaisePropertyChanged(memberExpression.Member.Name);
        }

        public event System.ComponentModel.PropertyChangedEventHandler PropertyChanged;
    }

    public class BaseRequestModel : BaseModel
    {
        [Preserve]
        public string Serialize()
        {
            try
            {
                return Newtonsoft.Json.JsonConvert.SerializeObject(this);
            }
            catch (System.Exception)
            {
                throw;
            }
        }
    }

    public class BaseResponseModel
    {
        /// <summary>
        /// These outcome fields are excluded from JSON, so calling code has to set them rather than
        /// read them from the payload.
        /// </summary>
        [Newtonsoft.Json.JsonIgnore]
        [Preserve]
        public bool IsSuccess { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Preserve]
        public System.Exception ErrorException { get; set; }

        [Newtonsoft.Json.JsonIgnore]
        [Preserve]
        public string ErrorMessage { get; set; }
    }

    public class CommonResponseModel : BaseResponseModel
    {
        [Preserve]
        public string Code { get; set; }

        [Preserve]
        public string Message { get; set; }
    }
}
