/*
 * Serializable response holding a nested UseRubyModel, a MyModel and a ruby use count.
 */
using System;

[Serializable]
public class UseRubyModel:BaseModel<UseRubyModel>
{
	public UseRubyModel useRuby;
	public MyModel my;
	public int		useRubyCount;
}
