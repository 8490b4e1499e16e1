/*
 * Accumulates per-scan two-component samples for one buffer, plus running averages over the AvgN
 * window sizes held in n10.
 */
using LorriMex;

public class RWaveform
{
	public const int AvgN = 5;

	public float Freq;

	public V2[] IQ;

	public int StackN;
	public int ScanN;

	public V2[][] AvgIQ;

	public int[] n10;

	public V2 FinalPhaseAmp;

	/// <summary>
	/// Setting a new length reallocates IQ and every AvgIQ row; setting the same length zeroes
	/// them. Either way, ScanN restarts at 0.
	/// </summary>
	public int SmpN
	{
		get { return IQ == null ? 0 : IQ.Length; }
		set
		{
			if( IQ == null || IQ.Length != value )
			{
				IQ = new V2[ value ];

				if( AvgIQ == null )
					AvgIQ = new V2[ AvgN ][];

				for( int i = 0; i < AvgN; i++ )
					AvgIQ[ i ] = new V2[ SmpN ];

				n10 = new int[ AvgN ];
				for( int i = 0; i < AvgN; i++ )
					n10[ i ] = i.Pow10();
			}
			else
			{
				for( int i = 0; i < SmpN; i++ )
				{
					IQ[ i ] = V2.zero;

					for( int j = 0; j < AvgN; j++ )
						AvgIQ[ j ][ i ] = V2.zero;
				}
			}

			ScanN = 0;
		}
	}

	/// <summary>
	/// Divides v by StackN and adds it to component j of IQ[i]. Each window average grows by v / n
	/// until ScanN reaches n, then becomes (old·(n-1)+v)/n: n = 10, old 2, v 12 gives 3.
	/// </summary>
	public void SetIQ( int i, int j, float v )
	{
		v /= StackN;

		IQ[ i ][ j ] += v;

		for( int k = 0; k < AvgN; k++ )
		{
			int n = n10[ k ];

			if( ScanN < n ) AvgIQ[ k ][ i ][ j ] += v / n;
			else	        AvgIQ[ k ][ i ][ j ] = ( AvgIQ[ k ][ i ][ j ] * ( n - 1 ) + v ) / n;
		}
	}
}
