using BriveTec.Models;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Net.Http;
using System.Threading.Tasks;

namespace BriveTec.Api
{
    public class RestApiClient
    {
        string ApiUrl;
        string ApiUser;

        // REST API client
        public RestApiClient(string url, string apiUser)
        {
            ApiUrl = url;
            ApiUser = apiUser;
            if (ApiUrl.EndsWith("/"))
                ApiUrl = ApiUrl.TrimEnd("/".ToCharArray());
        }

        // GET server status
        public async Task<Status> GetStatus()
        {
            Status result = new Status();
            var url = ApiUrl + ApiEndpoints.Status;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.Contains("publicIp"))
            {
                // On a match the deserialized object replaces result entirely, so Success must be
                // set after this assignment.
                result = JsonConvert.DeserializeObject<Status>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // GET preferences
        public async Task<Preference> GetPreferences()
        {
            Preference result = new Preference();
            var url = ApiUrl + ApiEndpoints.Preferences;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.Contains("logLevel"))
            {
                result = JsonConvert.DeserializeObject<Preference>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // POST preferences
        public async Task<OperationResult> SavePreferences(Preference obj)
        {
            OperationResult result = new OperationResult();
            // Rejecting a save below relies on the echoed body containing "logLevel".
            var url = ApiUrl + ApiEndpoints.Preferences;
            result.Message = await HttpClientWrapper.ExecuteRequest<Preference>(url, ApiUser, obj, HttpMethod.Post);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.Contains("logLevel"))
            {
                // The assignment compiles only because Preference is an OperationResult, so
                // callers get the saved preferences back through the base type.
                result = JsonConvert.DeserializeObject<Preference>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // GET tunnel status
        public async Task<TunnelCollection> GetTunnels()
        {
            TunnelCollection result = new TunnelCollection();
            var url = ApiUrl + ApiEndpoints.Tunnels;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.TrimStart().StartsWith("["))
            {
                result.Tunnels = JsonConvert.DeserializeObject<ObservableCollection<Tunnel>>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // GET messages
        public async Task<MessageCollection> GetMessages()
        {
            MessageCollection result = new MessageCollection();
            var url = ApiUrl + ApiEndpoints.Messages;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (!String.IsNullOrEmpty(result.Message))
            {
                // Malformed JSON is swallowed here and leaves Success false with no messages. An
                // empty array "[]" still counts as success with an empty collection.
                try
                {
                    // Messages are only added after the whole body parses, so a parse failure
                    // never leaves a partial list.
                    List<string> results = JsonConvert.DeserializeObject<List<string>>(result.Message);
                    foreach(string msg in results)
                        result.Messages.Add(new Message(msg));
                    result.Success = true;
                } catch { }
            }
            return result;
        }

        // GET overlay routes
        public async Task<OverlayRouteCollection> GetOverlayRoutes()
        {
            OverlayRouteCollection result = new OverlayRouteCollection();
            var url = ApiUrl + ApiEndpoints.OverlayRoutes;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.TrimStart().StartsWith("["))
            {
                result.OverlayRoutes = JsonConvert.DeserializeObject<ObservableCollection<OverlayRoute>>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // POST clear messages
        public async Task<OperationResult> ClearMessages()
        {
            OperationResult result = new OperationResult();
            var url = ApiUrl + ApiEndpoints.ClearMessages;
            // The empty result object itself is sent as the POST body. Only a reply containing
            // "Messages Cleared" counts as success.
            result.Message = await HttpClientWrapper.ExecuteRequest<OperationResult>(url, ApiUser, result, HttpMethod.Post);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.Contains("Messages Cleared"))
            {
                result.Success = true;
            }
            return result;
        }

        // GET version
        public async Task<VersionInfo> GetVersion()
        {
            VersionInfo result = new VersionInfo();
            var url = ApiUrl + ApiEndpoints.Version;
            result.Message = await HttpClientWrapper.ExecuteGetRequest(url, ApiUser);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (!result.Message.StartsWith("Error: ") && result.Message.ToLower().Contains("version"))
            {
                result = JsonConvert.DeserializeObject<VersionInfo>(result.Message);
                result.Success = true;
            }
            return result;
        }

        // POST login
        public async Task<OperationResult> Login()
        {
            OperationResult result = new OperationResult();
            var url = ApiUrl + ApiEndpoints.Login;
            if (ApiUrl != null)
            {
                Helper helper = new Helper();
                helper.LaunchDefaultBrowser(url);
                result.Success = true;                                
                return result;
            }
            result.Message = await HttpClientWrapper.ExecuteRequest<Preference>(url, ApiUser, null, HttpMethod.Post);
            // If the response is not null, then the service is running and the REST API client retrieved a response
            if (result.Message.Contains("OK"))
            {
                result.Success = true;
            }
            return result;
        }

        // POST logout
        public async Task<OperationResult> Logout()
        {
            OperationResult result = new OperationResult();
            var url = ApiUrl + ApiEndpoints.Logout;
            if (ApiUrl != null)
            {
                Helper helper = new Helper();
                helper.LaunchDefaultBrowser(url);
                result.Success = true;
            }                        
            return result;
        }
    }
}
