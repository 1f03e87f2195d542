/*
 * Login request that posts a single force flag; the reply is read into Responses.Login.
 */
using System.Collections;
using System.Collections.Generic;
using Drarivan;
using Drarivan.Networking;
using Drarivan.Models.Apis;
using Drarivan.Models.Apis.Responses;
using Drarivan.Models;
using UnityEngine;

namespace Drarivan.Models.Apis
{
    /// <summary>
    /// Login
    /// </summary>
    [EntryPoint("/user/login")]
    public class Login : Api<Responses.Login>
    {
        [PostParam("force")]
        protected bool m_force;

        public Login() { }

        /// <summary>
        /// forceOverWrite is posted as force; the parameterless constructor sends false.
        /// </summary>
        public Login(bool forceOverWrite)
        {
            m_force = forceOverWrite;
        }
    }
}
