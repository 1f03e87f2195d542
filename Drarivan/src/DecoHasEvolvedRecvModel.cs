/*
 * Serializable model that pairs an evolved flag with a point value. It has an empty constructor
 * and a constructor that sets both fields.
 */
using Drarivan;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Drarivan.Models.Apis.Responses;

[Serializable]
public class DecoHasEvolvedRecvModel : BaseModel<DecoHasEvolvedRecvModel>
{
    public bool hasEvolved;
    public int point;

    public DecoHasEvolvedRecvModel() { }

    public DecoHasEvolvedRecvModel(bool hasEvolved, int point)
    {
        this.hasEvolved = hasEvolved;
        this.point = point;
    }
}
