/*
 * Defines a base result type whose success and message fields stay out of JSON, plus a message
 * list model whose entries can be parsed from "text|time" strings.
 */
using Newtonsoft.Json;
using System;
using System.Collections.ObjectModel;

namespace BriveTec.Models
{
    public class OperationResult
    {
        /// <summary>
        /// JsonIgnore keeps these outcome fields out of serialization and deserialization for every
        /// derived model.
        /// </summary>
        [JsonIgnore]
        public bool Success { get; set; }

        [JsonIgnore]
        public string Message { get; set; }
    }
    public class MessageCollection : OperationResult
    {
        public ObservableCollection<Message> Messages { get; set; }
        
        public MessageCollection()
        {
            Messages = new ObservableCollection<Message>();
        }
        /// <summary>
        /// Reads the live collection, so it throws if Messages is set to null.
        /// </summary>
        public int Count
        {
            get { return Messages.Count; }
        }
    }
    public class Message
    {
        public string Text { get; set; }
        public string Time { get; set; }
        
        public Message()
        {
            Text = "";
            Time = "";
        }
        /// <summary>
        /// Splits on '|': "Started|10:02" gives Text "Started" and Time "10:02". Input without '|'
        /// leaves both null, and parts after the second are dropped. A null msg throws inside the
        /// try and is swallowed, which also leaves nulls.
        /// </summary>
        public Message(string msg)
        {
            try
            {
                string[] arr = msg.Split("|".ToCharArray());
                if (arr.Length > 1)
                {
                    Text = arr[0];
                    Time = arr[1];
                }
            }
            catch(Exception)
            {
            }
        }
    }
}
