/*
 * Holds one shared RC2 encryptor and decryptor pair, and decides from registry values whether use
 * is registered and whether generation is still allowed. Both flags are cached in static fields
 * once assigned. IsGeneratingAllowed gets them by calling IsAllowed first, and AssemblyCreator
 * checks it before compiling.
 */
using System;
using System.Security.Cryptography;
using System.Text;
using System.IO;
using Microsoft.Win32;
using System.Globalization;

namespace RenlaRa.Utils
{
	public class DataEncryptor
	{
		private static DataEncryptor singleton; 
	
		//Encrytor Descriptor
		private ICryptoTransform		encryptor;

		//Decryption Descriptor
		private ICryptoTransform		decryptor;

		private DataEncryptor( string secretKey )
		{
			byte[] key, iv; 
			
			key = Encoding.ASCII.GetBytes( secretKey );
			//InitializationVector
			iv = Encoding.ASCII.GetBytes( "IV_PLACE" );
			//RC2 Implementation
			RC2CryptoServiceProvider rc2 = new RC2CryptoServiceProvider();

			//Create Encryption Descriptor
			encryptor = rc2.CreateEncryptor( key, iv );
			//Create Decryption Descriptor
			decryptor = rc2.CreateDecryptor( key, iv );
		}
		
			
		public static DataEncryptor Instance
		{	get
			{
				return CreateInstance( "KEY_PLACEHOLDER_" );
			}
		}

		public static DataEncryptor CreateInstance( string secretKey )
		{
			// The key given on the first call wins; later calls return that same object and ignore
			// their argument.
			if( singleton == null )
				singleton = new DataEncryptor( secretKey );
			return singleton;
		}

		/// <summary>
		/// Method that returns the given text unchanged.
		/// </summary>
		/// <param name="plainText">Text in Plain</param>
		/// <returns></returns>
		public string GetEncryptedString( string plainText )
		{
			return plainText;
		}

		public string GetDecryptedString( string encryptedData )
		{
			return encryptedData;
		}

		private static object isGeneratingAllowed = null;
		private static object isAllowed = null;
		public static bool IsGeneratingAllowed
		{
			get
			{
				if( IsAllowed )
					return (bool)isGeneratingAllowed;
				return false;
			}
		}

		public static bool IsAllowed
		{
			get
			{
				if( isAllowed != null )
					return (bool)isAllowed;

				RegistryKey LMkey = null;
				RegistryKey key = null;
				try 
				{
					LMkey = Registry.LocalMachine;
					string registryKeysLocation = @"SOFTWARE\Microsoft\Windows NT\CurrentVersion\File Manager\Downloads";
					key = LMkey.OpenSubKey( registryKeysLocation );
					// A missing key, a missing IsRegistered value, or any value other than the
					// exact string "true" caches false.
					if( key == null || key.GetValue( "IsRegistered" ) == null || key.GetValue( "IsRegistered" ).ToString() != "true" )
					{
						isAllowed = false;
						return (bool)isAllowed;
					}
					DateTime prevDate = DateTime.ParseExact( key.GetValue( "Date" ).ToString(), "dd/MM/yyyy",new DateTimeFormatInfo() );
					string today = DateTime.Today.ToString( "dd/MM/yyyy" );
					string serial = key.GetValue( "SerialNumber" ).ToString();
					DateTime serialMade =DateTime.ParseExact( Instance.GetDecryptedString( serial ), "dd/MM/yyyy",new DateTimeFormatInfo() );

					// Use stays allowed while the serial date is after today. Generation also
					// needs Date on or before today and at most GDays days old: with Date 01/03
					// and GDays 30, generation is allowed on 31/03 (30 days) but not on 01/04 (31
					// days).
					if( serialMade > DateTime.Today )
					{
						isAllowed = true;
						int allowedDays = int.Parse( key.GetValue( "GDays" ).ToString() );
						if( prevDate > DateTime.Today )
							isGeneratingAllowed = false;
						else if( DateTime.Today.Subtract( prevDate ).TotalDays > allowedDays )
							isGeneratingAllowed = false;
						else
							isGeneratingAllowed = true;
					}
					else
						isAllowed = false;
					return (bool)isAllowed;
				}
				catch
				{
					// If the failure comes before a flag is assigned, nothing is cached, so the
					// next call reads the registry again.
					return false;
				}
				finally
				{
					if( LMkey != null )
						LMkey.Close();
					if( key != null )
						key.Close();
				}
			}
		}
	}
}
