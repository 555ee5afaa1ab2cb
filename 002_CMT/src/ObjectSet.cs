/// <summary>
/// Holds a kind, id and value triple for a reward object. It is built from three integers or copied
/// from present or mission reward data.
/// </summary>
public class ObjectSet
{
	public ObjectSet(int kind, int _id, int value)
	{
		this.obj_kind = kind;
		this.obj_id = _id;
		this.obj_value = value;
	}

	#region other


	/// <summary>
	/// When the source object is null, all three fields stay 0 instead of throwing.
	/// </summary>
	public ObjectSet(PresentInfo.Obj obj)
	{
		this.obj_kind = 0;
		this.obj_id = 0;
		this.obj_value = 0;
		if (obj != null)
		{
			this.obj_kind = obj.obj_kind;
			this.obj_id = obj.obj_id;
			this.obj_value = obj.obj_value;
		}
	}
	public ObjectSet(MissionReward.Obj obj)
	{
		this.obj_kind = 0;
		this.obj_id = 0;
		this.obj_value = 0;
		if (obj != null)
		{
			this.obj_kind = obj.obj_kind;
			this.obj_id = obj.obj_id;
			this.obj_value = obj.obj_value;
		}
	}

	#endregion


	


	public int obj_kind{ get;set;}
	public int obj_id{ get;set;}
	public int obj_value{ get;set;}

}
