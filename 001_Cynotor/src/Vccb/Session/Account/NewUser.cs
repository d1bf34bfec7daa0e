/*
 * Plain holder for the details of an account to create: credentials, email, country, description
 * and unsigned brand, product and WxxProduct numbers, with no checks on any value.
 */
using System;
using Cynotor.Ng;
using Cynotor.Ng.LogTrace;

namespace Cynotor.Vccb.Session.Account
{
    public class NewUser
    {
        public string _Username { get; set; }
        public string _Password { get; set; }
        public string _EmailAddress { get; set; }
        public int _Country { get; set; }
        public string _Description { get; set; }
        public UInt32 _Brand { get; set; }
        public UInt32 _Product { get; set; }
        public UInt32 _WxxProduct { get; set; }

    }
}
