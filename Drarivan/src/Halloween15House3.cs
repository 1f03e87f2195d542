/// <summary>
/// ハロウィンのおばけ屋敷(座れる部屋つき): 仕掛けと経路は Halloween15House2 と同じで、座る所(SIT)で座ってから引き返す
/// </summary>
public class Halloween15House3 : Halloween15House2
{
	protected override CharacterState UseState { get { return CharacterState.Decoparts_Halloween15House3; } }
}
