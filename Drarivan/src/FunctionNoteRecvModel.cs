/*
 * Carries a list of FunctionNoteElementModel entries, which starts out null.
 */
using System;
using System.Collections.Generic;

[Serializable]
public class FunctionNoteRecvModel : BaseModel<FunctionNoteRecvModel>
{
	public List<FunctionNoteElementModel> elements;

	public FunctionNoteRecvModel()
	{
	}
}
