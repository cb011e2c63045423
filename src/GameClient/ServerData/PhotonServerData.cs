/*
 * Holds the Photon app id that RemoteApi delivers under the "photon_config" key.
 * RegisterInitHandler must run before that data arrives; InitFromJson then parses it into a new
 * instance, publishes it through Instance and adds it to SingletonList, and Destroy removes the
 * handler and clears the instance.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using SniperRemote.Client;
using SniperRemote.Dtos.Configuration;


namespace GameClient.ServerData
{
	class PhotonServerData : ISingleton
	{
		private const string k_initDataName = "photon_config";
        private static PhotonServerData s_Instance;

        private PhotonServerData( string appId )
        {
			m_appId = appId;
        }

        public static PhotonServerData Instance => s_Instance;

        public string appId => m_appId;
        private string m_appId;

		public static void RegisterInitHandler()
		{
			// Registering again once an instance exists throws instead of adding a second handler.
			if ( s_Instance != null )
			{
				throw new InvalidOperationException();
			}

			RemoteApi.RegisterInitHandler( k_initDataName, InitFromJson );
		}

		public void Destroy()
		{
			RemoteApi.DeregisterInitHandler( k_initDataName );
			
			SingletonList.Remove( s_Instance );
			s_Instance = null;
		}

		private static void InitFromJson( string jsonData )
		{
			var jsonObject = JsonUtility.FromJson<PhotonSettingsDto>( jsonData );

			s_Instance = new PhotonServerData( jsonObject.appId );

			SingletonList.Add( s_Instance );
		}
	}
}
