/*
 * Carries one hasEvolved flag, set directly or through the one-argument constructor.
 */
using System;
using Drarivan.Models;

[Serializable]
public class RascalHasEvolvedRecvModel : BaseModel<RascalHasEvolvedRecvModel>
{
	public bool hasEvolved;

	public RascalHasEvolvedRecvModel()
	{
	}

	public RascalHasEvolvedRecvModel(bool hasEvolved)
	{
		this.hasEvolved = hasEvolved;
	}
}
