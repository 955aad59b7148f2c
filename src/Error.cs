/*
 * One reported error: its text plus the local time it was created, serialized as "context" then
 * "datetime".
 */
using System;
using System.Runtime.Serialization;
using System.Security.Cryptography;

namespace Briviro
{
    [DataContract]
    public class Error
    {
        [DataMember(Order = 0, Name = "context")]
        public string Context;

        [DataMember(Order = 1, Name = "datetime")]
        public string Datetime;

        public Error(string ex)
        {
            Context = ex;
            Datetime = DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }
    }
}
