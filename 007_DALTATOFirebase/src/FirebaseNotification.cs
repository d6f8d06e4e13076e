/*
 * Sends push notifications. Each request model becomes a JSON payload of recipient tokens plus a
 * data block. RestSharp posts that payload to SendUrl with the server key and sender id as
 * headers, and each reply body is read back into a response model. The three static settings are
 * shared by every call and must be set before SendNotification runs. Requests are sent and awaited
 * one at a time, so replies come back in input order.
 */
using DALTATO.Firebase.Models;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;
using Newtonsoft.Json;
using RestSharp;
using System.Net.Http.Headers;

namespace DALTATO.Firebase
{
    public class FirebaseNotification
    {
        /// <summary>
        /// The push service's send address, handed in by the program from its settings.
        /// </summary>
        public static string SendUrl { get; set; }

        /// <summary>
        /// The push service's server key and sender id, handed in by the program from its settings.
        /// </summary>
        public static string ServerKey { get; set; }
        public static string SenderId { get; set; }

        /// <summary>
        /// An empty list returns an empty result without sending anything. Any exception from a
        /// request or from parsing its reply ends the loop and is rethrown, so replies gathered
        /// before it are not returned.
        /// </summary>
        public static async Task<List<NotificationResponseModel>> SendNotification(List<FirebaseNotificationModel> notificationLst)
        {
            List<NotificationResponseModel> responseLst = new List<NotificationResponseModel>();
            try
            {
                string serverKey = ServerKey;
                string senderId = SenderId;

                foreach (FirebaseNotificationModel notification in notificationLst)
                {
                    NotificationDataModel fcmData = GetNotificationData(notification);

                    // A new client and request are built for each notification, so each payload
                    // goes out as its own call even when tokens overlap.
                    var client = new RestClient(SendUrl);
                    var request = new RestRequest(Method.POST);
                    request.AddHeader("Authorization", "key=" + serverKey);
                    request.AddHeader("content-type", "application/json");
                    request.AddHeader("Sender", "id=" + senderId);

                    var serlizedRequest = JsonConvert.SerializeObject(fcmData);
                    var content = new StringContent(serlizedRequest, Encoding.UTF8, "application/json");

                    request.AddParameter("application/json", serlizedRequest, ParameterType.RequestBody);
                    var response = await client.ExecuteAsync(request);

                    var notificationResponse = JsonConvert.DeserializeObject<NotificationResponseModel>(response.Content);
                    responseLst.Add(notificationResponse);
                }

                return responseLst;

            }
            catch (Exception ex)
            {

                throw ex;
            }
        }

        /// <summary>
        /// Only the token array and the data block are filled here, leaving to and notification
        /// null.
        /// </summary>
        private static NotificationDataModel GetNotificationData(FirebaseNotificationModel firebaseNotif)
        {
            var s = new NotificationDataModel()
            {
                registration_ids = firebaseNotif.UserFcmTokenLst.ToArray(),
                data = new OtherNotificationDataModel()
                {
                    status = firebaseNotif.Status,
                    fcmTitle = firebaseNotif.Title,
                    fcmBody = firebaseNotif.Message,
                    fcmMoreDataJson = firebaseNotif.MoreDataJson,
                }
            };

            return s;
        }
    }

}
