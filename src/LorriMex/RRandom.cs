/*
 * Generates pseudo-random numbers from shared static state. Two multiplicative congruential
 * streams are advanced with Schrage's method, which keeps the integer products from overflowing.
 * Their difference is mixed through a 32-entry shuffle table and scaled into (0, 1). Every other
 * method derives its value from Float. The static constructor seeds from the clock, and Randomize
 * can reseed at any time.
 */
using UnityEngine;
using System;

namespace LorriMex {
public class RRandom
{     
    static int IM1 = 2147483563;
    static int IM2 = 2147483399;
    static int IMM1 = IM1-1;
    static int IA1 = 40014;
    static int IA2 = 40692;
    static int IQ1 = 53668;
    static int IQ2 = 52774;
    static int IR1 = 12211;
    static int IR2 = 3791;
    static int NTAB = 32;
    static int NDIV;
    static int idum;
    static int idum2;
    static int iy;
    static int[] iv = new int[33];
    
    static float AM, EPS, RNMX;

    static float gaussianDeviate = float.NaN ;
    
    static RRandom()
    {
        // NDIV maps iy onto the shuffle table, so iy / NDIV stays below NTAB.
        NDIV = 1 + IMM1 / NTAB;
        AM = 1.0f / IM1;
        EPS = 1.2e-7f;
        RNMX = 1.0f - EPS;
        gaussianDeviate = float.NaN;

        Randomize();
    }

    public static float Float() // Returns a random float in range (0..1)
    { 
        int j;
        int k;
        float temp;
 
        k = idum / IQ1;
        // Computes IA1 * idum mod IM1 without forming the full product.
        idum = IA1 * (idum - k * IQ1) - k * IR1;
        if ( idum < 0 ) idum += IM1;
        
        // The second stream uses its own quotient idum2/IQ2.
        k = idum2 / IQ2;
        idum2 = IA2 * ( idum2-k*IQ2 ) - k*IR2;
        if ( idum2<0 ) idum2 += IM2;
        
        // The previous output picks a table slot. That slot's stored value, minus the second
        // stream, becomes the next output, and the first stream refills the slot.
        j = iy / NDIV;
        iy = iv[ j ] - idum2;
        iv[j] = idum;
        if ( iy<1 )
            iy += IMM1;
           
        temp = AM * iy;
        
        // Capping at RNMX keeps the result strictly below 1.
        return temp < RNMX ? temp : RNMX;
    }
    
    public static float Float (float A, float B) {
      return Float() * (B-A) + A;
    }
    
    /// <summary>
    /// Because Float stays below 1, A = 1 and B = 6 yield 1 through 6 inclusive.
    /// </summary>
    public static int Int (int A, int B) => RMath.Floor(Float() * (B-A+1) + A);
    public static int Int (float A, float B) => RMath.Floor(Float()*(B-A+1) + A);

    public static void Randomize(int seed)
    {
        int j;
        int k;
        int rseed;
        
        // Zero becomes 1 so the streams never stick at zero.
        rseed = seed==0 ? 1 : Math.Abs( seed );
        idum = rseed;
        idum2 = rseed;
        // Runs 40 steps, discards the first 8, and fills the table with the rest.
        for ( j=NTAB+7; j>=0; j-- ) // Load shuffle table after first initialization
        { 
            k = idum / IQ1;
            idum = IA1 * ( idum - k*IQ1) - k*IR1;
            if ( idum<0 ) idum += IM1;
            if ( j< NTAB ) iv[j] = idum;      // Store Shuffle values. 
        }
        iy = iv[0];
    }
    
    public static void Randomize() 
        { Randomize(TimeSeed()); }
        
    /// <summary>
    /// Masking keeps the seed non-negative.
    /// </summary>
    public static int TimeSeed() => (int)( DateTime.Now.Ticks & int.MaxValue );

    public static float LinearDeviate(float mean, float variance)
        { return Float(mean-variance, mean+variance); }


    public static float ExponentialDeviate() {
      float u;
      do {
        u = Float();
      } while (u == 0) ;
      
      // Since 0 < u < 1, the result is positive.
      return -RMath.Ln(u);
    }
    public static float ExponentialDeviate(float mean, float variance)
        { return ExponentialDeviate()*variance+mean; }


    public static float GaussianDeviate()
    {
      float v1, v2, r;
      float fac;
    
      // Polar method: it makes two deviates per accepted pair, returns one, and caches the other,
      // with NaN marking an empty cache. Rejecting r == 0 avoids Ln(0).
      if ( float.IsNaN(gaussianDeviate) ) {
        do { 
          v1 = Float(-1,1);   
          v2 = Float(-1,1);
          r = v1*v1 + v2*v2;
        } while ( r >= 1.0 || r == 0.0 ) ;
  
        fac = RMath.Sqrt(-2f * RMath.Ln(r)/r);
        gaussianDeviate = v1*fac;
        return v2*fac;
      } else {
        float gaussTmp;
        gaussTmp = gaussianDeviate;
        gaussianDeviate = float.NaN;
        return gaussTmp;
      }
    } 
    
    public static float GaussianDeviate(float mean, float std)
    {
      // A zero deviation returns the mean without consuming random numbers.
      if (std == 0) return mean;
      return GaussianDeviate()*std+mean; 
    }

}
}
