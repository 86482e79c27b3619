/*
 * Reached when the script runs from one choice option into the next choice_item. It moves
 * execution to the end of the enclosing choice block.
 */
using Elranix;

namespace Game.Bacon.Novel.Drama.Command
{
	public class ChoiceItem : DramaBaseCommand
	{
		public ChoiceItem( IDramaInterprenterAccessor accessor ) : base( accessor )
		{
		}
		
		public override void Execute( Process process , ArgsStack args )
		{
			// choice_item の時は、その末まで飛ばす
			int pt = process.ptr;
			// Nest starts at 1 for the block the script is inside, and each nested choice must be
			// closed before the outer endchoice counts.
			for( int nest = 1 ; 0 < nest && pt < _intep.source.Length() ; pt++ )
			{
				if( "choice" == _intep.source[pt].Command() )
				{
					nest++;
				}
				else if( "endchoice" == _intep.source[pt].Command() )
				{
					nest--;
				}
			}
			// The loop leaves pt one past the matching endchoice, so ptr ends on the endchoice
			// line itself.
			process.ptr = pt - 1;
		}
	}
}
