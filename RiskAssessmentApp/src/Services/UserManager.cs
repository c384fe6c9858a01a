/*
 * Sends requests to the web service for username and password checks, app settings, member info,
 * templates, assessment submission and image upload, and turns each HTTP reply into a typed
 * result. Every method follows one path: serialize the request model with
 * BaseRequestModel.Serialize, wrap it as UTF-8 JSON in a ServiceRequest with an Authorization
 * value and the app version, await RestApiUtils.MakeServiceCall, then branch on the status code.
 * In most methods a 200 body is parsed into the result type, a 400 body is read as
 * CommonResponseModel, and other statuses get a fallback message, with parse errors kept in
 * ErrorException. The methods keep no state between calls, and only the instance field persists.
 */
namespace RiskAssessmentApp.Services
{
    using RiskAssessmentApp.Models;
    using System;
    using System.Collections.Generic;
    using System.Threading;
    using System.Threading.Tasks;
    using static RiskAssessmentApp.RestApiUtils;

    /// <summary>
    /// Web-service client. Each method builds a new RestApiUtils and sends one request. It returns
    /// the raw response header together with a typed result whose IsSuccess, ErrorMessage and
    /// ErrorException describe the outcome.
    /// </summary>
    public class UserManager
    {
        /// <summary>
        /// Backing field for Instance. It stays null until the getter first runs and then keeps the
        /// same object.
        /// </summary>
        private static UserManager instance;
        /// <summary>
        /// The class declares no constructor, so the compiler-provided public one still lets
        /// callers create their own instances. Because the class has no other fields, such
        /// instances behave the same as this one.
        /// </summary>
        public static UserManager Instance
        {
            get
            {
                // Created on first access and shared afterwards. The null check takes no lock.
                if (instance == null)
                {
                    instance = new UserManager();
                }
                return instance;
            }
        }


        /// <summary>
        /// Unlike every other call here, this one sends Constants.PreDefinedAppGUID as
        /// Authorization rather than Constants.UserDeviceGuid.
        /// </summary>
        public async Task<(ServiceResponseHeader serviceResponse, CheckUserNameResponseModel responseModel)>
        CheckUsername(CheckUserNameRequestModel request, CancellationToken cancellationToken)
        {
            // Every return passes through the await below, which replaces this object. If
            // MakeServiceCall throws, the method leaves before returning, so callers never receive
            // this empty header.
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // This placeholder is what callers get on every non-200 path and when parsing throws.
            CheckUserNameResponseModel _returnValue = new CheckUserNameResponseModel();

            // Each call builds its own RestApiUtils from Constants.BaseUrl. Nothing about the
            // connection object is reused between requests.
            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // request.Serialize() is Json.NET output of the whole request object, so every public
            // property without JsonIgnore goes into the body.
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.PreDefinedAppGUID,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Post,
                    RequestUrl = Constants.CheckUserName
            };

            // Awaited outside the try, so an exception thrown by MakeServiceCall reaches the
            // caller instead of being stored in ErrorException.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                // Only OK and BadRequest get their own branches. For example, 201, 401, 404 and
                // 500 all fall through to the fixed message below.
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The parsed object replaces the placeholder. The flags are set afterwards
                    // because they are JsonIgnore and the body never carries them. An empty body
                    // parses to null and is thrown into the catch below, which keeps the placeholder.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckUserNameResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    // ErrorMessage is JsonIgnore, so on this path it stays null and only IsSuccess
                    // tells the caller the call worked.
                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;

                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // A 400 body is expected to match CommonResponseModel, and its Message becomes
                    // ErrorMessage shown to the caller.
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    // If the 400 body is empty, DeserializeObject returns null and reading Message
                    // throws. The catch then records the exception and leaves ErrorMessage null.
                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    _returnValue.ErrorException = null;
                }
                else
                {
                    // Every other status gets this fixed text. The body is not read.
                    _returnValue.IsSuccess = false;
                    // Example: a 500 from the server yields exactly this text, the same as a
                    // rejected username would.
                    _returnValue.ErrorMessage = "Username/Password is invalid.";
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                // ErrorMessage is not set here, so after a parse failure it is whatever the branch
                // left, often null. Check ErrorException too.
                _returnValue.IsSuccess = false;
                // The exception may come from JSON parsing or from reading Message on a null
                // object. In both cases it is the only detail kept.
                _returnValue.ErrorException = ex;
            }

            // The header is returned on every path so callers can inspect StatusCode alongside the
            // result.
            return (serviceResponse, _returnValue);
        }


        /// <summary>
        /// Same status handling as CheckUsername, but posts to Constants.CheckPassword with the
        /// device GUID as Authorization.
        /// </summary>
        public async Task<(ServiceResponseHeader serviceResponse, LoginResponseModel responseModel)>
        Login(LoginRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Placeholder result. It is returned unchanged apart from the flags on every non-200
            // path and whenever parsing throws.
            LoginResponseModel _returnValue = new LoginResponseModel();
            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // The device GUID goes in Authorization here. CheckUsername is the only call that uses
            // PreDefinedAppGUID instead.
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Post,
                    RequestUrl = Constants.CheckPassword
            };

            // As in CheckUsername, a failure inside MakeServiceCall propagates to the caller
            // instead of being captured in ErrorException.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // On success the parsed object replaces the placeholder. An empty body parses
                    // to null, and the throw sends it to the catch, where the placeholder is kept
                    // with IsSuccess false.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<LoginResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;

                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    _returnValue.ErrorException = null;
                }
                else
                {
                    _returnValue.IsSuccess = false;
                    // This text differs slightly from the one CheckUsername uses for the same
                    // case. Code that compares ErrorMessage strings must match each method
                    // separately.
                    _returnValue.ErrorMessage = "Username / Password is not valid.";
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            // Callers need both parts. IsSuccess says whether the result can be used, and the
            // header's StatusCode tells a 400 from other failures.
            return (serviceResponse, _returnValue);
        }

        /// <summary>
        /// Fetches app settings with a GET to Constants.SyncAppSettings, using the device GUID as
        /// Authorization. Its status branches match Login, with "Something went wrong." as the
        /// fallback text.
        /// </summary>
        public async Task<(ServiceResponseHeader responseHeader, RiskAppSettingsResponseModel response)>
        GetAppSettings(RiskAppSettingsRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Placeholder kept on every failure path, so callers get a non-null settings object
            // whose data properties are at their defaults.
            RiskAppSettingsResponseModel _returnValue = new RiskAppSettingsResponseModel();

            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // Sent as a GET while still carrying the serialized request as JSON content.
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Get,
                    RequestUrl = Constants.SyncAppSettings
            };

            // The cancellation token is passed straight to MakeServiceCall. Any cancellation
            // behaviour therefore comes from that call, not from this method.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The 200 body must be JSON matching RiskAppSettingsResponseModel. A malformed
                    // body throws, and the catch keeps the placeholder.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<RiskAppSettingsResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    _returnValue.ErrorException = null;
                }
                else
                {
                    _returnValue.IsSuccess = false;
                    // Example: a 503 leaves ErrorMessage as this text, with IsSuccess false and
                    // ErrorException null.
                    _returnValue.ErrorMessage = "Something went wrong.";
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            return (serviceResponse, _returnValue);
        }

        /// <summary>
        /// Same pattern as Login. Only the fallback text for unexpected statuses differs.
        /// </summary>
        public async Task<(ServiceResponseHeader ResponseHeaderData, CheckMemInfoResponseModel ResponseData)>
        CheckMemInfo(CheckMemInfoRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Placeholder returned on every failure path, as in the other methods.
            CheckMemInfoResponseModel _returnValue = new CheckMemInfoResponseModel();

            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Post,
                    RequestUrl = Constants.CheckMemInfo
            };

            // The request goes as a POST to Constants.CheckMemInfo with the serialized request as
            // its body.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<CheckMemInfoResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    _returnValue.ErrorException = null;
                }
                else
                {
                    _returnValue.IsSuccess = false;
                    // Any status other than 200 or 400 yields this text. The response body is not
                    // examined.
                    _returnValue.ErrorMessage = "Invalid Information";
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            return (serviceResponse, _returnValue);
        }


        /// <summary>
        /// The list carries no success flags. Failure shows only as an empty list plus
        /// serviceResponse.StatusCode, and parse errors are caught without trace.
        /// </summary>
        public async Task<(ServiceResponseHeader serviceResponse, List<TemplateManagerResponseModel> responseModel)>
        GetTemplateList(TemplateManagerRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Starts as an empty list. On a non-200 status, or when parsing throws, the caller
            // gets this empty list, never null.
            List<TemplateManagerResponseModel> _returnValue = new List<TemplateManagerResponseModel>();

            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // Runs before the request on every call. It adds CustomUtf8EncodingProvider to the
            // providers consulted when an encoding is looked up by name.
            System.Text.Encoding.RegisterProvider(new CustomUtf8EncodingProvider());

            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Get,
                    RequestUrl = Constants.TemplateManagerList
            };

            // A GET to Constants.TemplateManagerList with the device GUID as Authorization.
            // Exceptions from MakeServiceCall reach the caller.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                // Only a 200 changes the returned list. Every other status returns the empty list,
                // and the caller must look at serviceResponse.StatusCode to tell an empty result
                // from a failure.
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A body that parses to null replaces the empty list, so callers can receive
                    // null on a 200.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<List<TemplateManagerResponseModel>>(serviceResponse.Response);
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // The parsed 400 body is thrown away. Its only effect is that a malformed body
                    // throws into the empty catch.
                    Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);
                }

            }
            catch (Exception)
            {

            }

            // Example: a 200 with body [] returns an empty list, and a 500 also returns an empty
            // list. Only the header tells them apart.
            return (serviceResponse, _returnValue);
        }

        /// <summary>
        /// Fetches one template, with a GET to Constants.GetTemplate formatted with reference. A
        /// 400 uses the server's Message, and other failures use the error field of a ResponseError
        /// body.
        /// </summary>
        public async Task<(ServiceResponseHeader serviceResponse, SingleTemplateResponseModel responseModel)>
        GetTemplate(SingleTemplateRequestModel request, string reference, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Placeholder returned with flags set on non-200 paths and when parsing or reading the
            // body throws.
            SingleTemplateResponseModel _returnValue = new SingleTemplateResponseModel();

            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // reference is inserted by string.Format into Constants.GetTemplate as given. Nothing
            // here escapes it for use in a URL.
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Get,
                    RequestUrl = string.Format(Constants.GetTemplate, reference)
            };

            // The formatted URL is used as given. If reference is null, string.Format inserts an
            // empty string in its place.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // A null parse result throws so the catch can mark the failure, rather than
                    // returning a null template with IsSuccess true.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<SingleTemplateResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    // ErrorException is JsonIgnore, so the parsed CommonResponseModel never has it
                    // set and this copies null.
                    _returnValue.ErrorException = common.ErrorException;
                }
                else
                {
                    _returnValue.IsSuccess = false;
                    // For other statuses the body is read as ResponseError and its error field is
                    // used. The fixed text applies only when the body is null. A body that parses
                    // to null makes .error throw into the catch.
                    if (serviceResponse.Response != null)
                    {
                        // If the body parses but has no error field, ErrorMessage ends up null
                        // while IsSuccess is false. A body that is not JSON throws and is caught
                        // below.
                        _returnValue.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseError>(serviceResponse.Response).error;
                    }
                    else
                    {
                        // This text is used only when the body is null. An empty but non-null body
                        // goes through the parse on the branch above.
                        _returnValue.ErrorMessage = "Server Issue - Please provide complete/valid data.";
                    }
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            return (serviceResponse, _returnValue);
        }


        /// <summary>
        /// Status handling matches GetTemplate: server message on 400, ResponseError.error on other
        /// failures.
        /// </summary>
        public async Task<(ServiceResponseHeader responseHeader, SubmitAssessmentResponseModel response)>
        SubmitAssessment(SubmitAssessmentRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // Placeholder result. It is replaced only when a 200 body parses to a non-null object.
            SubmitAssessmentResponseModel _returnValue = new SubmitAssessmentResponseModel();

            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl);

            // The request is POSTed to Constants.SubmitAssessment. The whole assessment goes in
            // the JSON body produced by request.Serialize().
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Post,
                    RequestUrl = Constants.SubmitAssessment
            };

            // Exceptions from the call itself, including any caused by the cancellation token, are
            // not caught here and reach the caller.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // The 200 body must match SubmitAssessmentResponseModel. A null or malformed
                    // body ends in the catch with the placeholder returned.
                    _returnValue = Newtonsoft.Json.JsonConvert.DeserializeObject<SubmitAssessmentResponseModel>(serviceResponse.Response)
                        ?? throw new Newtonsoft.Json.JsonSerializationException("The service sent an empty response.");

                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    CommonResponseModel common = Newtonsoft.Json.JsonConvert.DeserializeObject<CommonResponseModel>(serviceResponse.Response);

                    _returnValue.ErrorMessage = common.Message;
                    _returnValue.IsSuccess = false;
                    // As in GetTemplate, common comes from JSON and ErrorException is JsonIgnore,
                    // so this assignment always stores null.
                    _returnValue.ErrorException = common.ErrorException;
                }
                else
                {
                    _returnValue.IsSuccess = false;

                    if (serviceResponse.Response != null)
                    {
                        // Reads the failure text from the body's error field. If ResponseError
                        // parsing yields null, reading .error throws and the catch records it.
                        _returnValue.ErrorMessage = Newtonsoft.Json.JsonConvert.DeserializeObject<ResponseError>(serviceResponse.Response).error;
                    }
                    else
                    {
                        // Reached only when the response body is null, for example when
                        // MakeServiceCall returns a header with no body.
                        _returnValue.ErrorMessage = "Server Issue - Please provide complete/valid data.";
                    }
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            return (serviceResponse, _returnValue);
        }

        public async Task<(ServiceResponseHeader responseHeader, AttachmentResponseModel response)>
        SendImages(AttachmentRequestModel request, CancellationToken cancellationToken)
        {
            ServiceResponseHeader serviceResponse = new ServiceResponseHeader();

            // No branch replaces this object, so the caller always receives this same instance,
            // with only the flags and message changed.
            AttachmentResponseModel _returnValue = new AttachmentResponseModel();

            // The only call that builds RestApiUtils with the extra true argument.
            RestApiUtils rest = new RestApiUtils(Constants.BaseUrl, true);

            // The attachment request is serialized as JSON like every other call, so any image
            // data travels inside the request model's properties.
            ServiceRequest serviceRequest = new ServiceRequest()
            {
                Authorization = Constants.UserDeviceGuid,
                    App_Version = Constants.App_Version,
                    Content = new System.Net.Http.StringContent(request.Serialize(), System.Text.Encoding.UTF8, "application/json"),
                    RequestMethod = RequestMethodTypes.Post,
                    RequestUrl = Constants.SubmitImage
            };

            // The reply body is never parsed. Only StatusCode is used below.
            serviceResponse = await rest.MakeServiceCall(serviceRequest, cancellationToken);

            try
            {
                // The body is never parsed here. Success is decided from the status code alone.
                if (serviceResponse.StatusCode == System.Net.HttpStatusCode.OK)
                {
                    // Success depends only on the status being 200, regardless of what the body
                    // contains.
                    _returnValue.IsSuccess = true;
                    _returnValue.ErrorException = null;
                }
                else if (serviceResponse.StatusCode == System.Net.HttpStatusCode.BadRequest)
                {
                    // A 400 leaves ErrorMessage null, unlike the fallback branch.
                    _returnValue.IsSuccess = false;
                    _returnValue.ErrorException = null;
                }
                else
                {
                    _returnValue.IsSuccess = false;
                    // Example: a 413 or 500 gives this text, while a 400 gives a null
                    // ErrorMessage. Callers showing ErrorMessage must handle null.
                    _returnValue.ErrorMessage = "Something went wrong.";
                    _returnValue.ErrorException = null;
                }
            }
            catch (Exception ex)
            {
                // With no parsing in any branch, little code in this try can throw. The catch is
                // kept for the same shape as the other methods.
                _returnValue.IsSuccess = false;
                _returnValue.ErrorException = ex;
            }

            // Callers can read the returned header's StatusCode to tell a 400 (null ErrorMessage)
            // from other failures.
            return (serviceResponse, _returnValue);
        }


    }

}
