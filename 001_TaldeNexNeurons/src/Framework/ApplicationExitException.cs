/*
 * Exception with no message or data; SplashViewModel.OnNavigatedTo throws it on a repeat
 * navigation.
 */
using System;

namespace TaldeNex.Neurons.Framework
{
	public class ApplicationExitException : Exception
	{
		public ApplicationExitException()
		{
		}
	}
}
