/// <summary>
/// Enum of three enemy kinds: prd, pan and pri.
/// </summary>
public enum EnemyType {prd, pan, pri};
