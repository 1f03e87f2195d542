/*
 * Common fields and error reading shared by the server's JSON response models. T is the model's
 * own type, so Serialize writes the derived type's fields. The error list carries the error number
 * first and an optional message second. GetErrorCode, GetErrorNumber and GetErrorMessage read it
 * only when IsError holds, and otherwise give NON_ERROR or an empty string.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class BaseModel<T> : IErrorResponseModel where T : BaseModel<T>
{
    public List<string> error;
    public List<string> clearCache;
    public string message;
    public Maintenance maintenance;
    public bool m;
    public string update;
    public int id;
    public string uhkey;
    public int sd;

    public BaseModel() { }

    public int serverDate { get { return sd; } }

    public string Serialize()
    {
        return JSONSerializer.Serialize<T>(this as T);
    }

    public bool IsError()
    {
        return error != null && error.Count > 0;
    }

    public ErrorCode GetErrorCode()
    {
        if (IsError())
        {
            return (ErrorCode)int.Parse(error[0]);
        }
        return ErrorCode.NON_ERROR;
    }

    public string GetErrorNumber()
    {
        if (IsError())
        {
            return error[0];
        }
        return string.Empty;
    }

    public string GetErrorMessage()
    {
        if (IsError())
        {
            if (error.Count > 1)
            {
                return error[1];
            }
            // An error sent with only its number shows the generic fatal network text.
            return GameString.GetString("NETWORK_ERROR_FATAL", false, true);
        }
        return string.Empty;
    }

    public virtual void Remove(int id)
    {
    }
}
