/// <summary>
/// Holds one level's index with its lock and pass flags; DataManager creates these locked and
/// unpassed, then sets the lock state.
/// </summary>
public class MlevelItem
{
	public int ID;

	public bool isPass;

	public bool islock;

	public MlevelItem(int _id, bool _islock, bool _isPass)
	{
		ID = _id;
		islock = _islock;
		isPass = _isPass;
	}
}
