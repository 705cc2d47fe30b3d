public enum FadeInOutStatus
	{
		In, //Fade In full length
		Out, // Fade Out on the lenght
		InOut, //Fade In and Out on the lenght
		In_OutAfterCollision, //Fade In full length, Fade Out after collission
		InAfterCollision, //Fade In after collission
		OutAfterCollision, //Fade Out after collission
		InOutAfterCollision //Fade In, Fade Out after collission
	}
