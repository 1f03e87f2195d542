/*
 * Holds a maintenance status flag and its message as serializable data.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class Maintenance
{
    public bool status;
    public string message;
}
