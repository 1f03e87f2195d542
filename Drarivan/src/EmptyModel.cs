/*
 * A model with no fields beyond what BaseModel<EmptyModel> provides.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

public class EmptyModel : BaseModel<EmptyModel>
{
}
