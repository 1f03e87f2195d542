/*
 * Socket messages carry BaseModel's response and error fields plus token, time stamp, status,
 * control flag and message type.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

public class BaseWebSocketModel<T> : BaseModel<BaseWebSocketModel<T>>
{
    public string token;
    public long timeStamp;
    public int status;
    public bool isCtrl;
    public int msgType;
}
