/*
 * Reads a scene collection from a stream whose first eight bytes give the offset of a dictionary
 * block. Begin loads that block through the inherited ReadBuffer and returns to the data. Read
 * then takes a version, a scene count, each scene, the Scenes container and, optionally, a
 * name-to-id table. End leaves the stream just past the dictionary block.
 */
using System;
using System.Collections.Generic;
using System.IO;
using ValleLia.Tools;

namespace ValleLia.Shading
{
	public class ScenesReader : DictionaryReader
	{
		private Stream stream;
		/// <summary>
		/// Stream position just after the dictionary block, recorded by Begin and restored by End.
		/// </summary>
		private long bakupPosition;
		private int errorSceneCount;

		public ScenesReader( Stream stream )
		{
			this.stream = stream;
		}

		public int ErrorSceneCount
		{
			get { return this.errorSceneCount; }
		}

		protected void Begin()
		{
			long position;

			BinaryReader reader = new BinaryReader( this.stream );
			// The first Int64 is an absolute offset to the dictionary; the position after it,
			// where version and scene data start, is saved before seeking away.
			long dictionaryPosition = reader.ReadInt64();
			position = this.stream.Position;

			this.stream.Seek( dictionaryPosition, SeekOrigin.Begin );
			if ( this.stream.Position != dictionaryPosition )
			{
				// シークエラー
				throw new IOException( "シークエラー" );
			}
			this.ReadBuffer( reader );
			this.bakupPosition = this.stream.Position;

			this.stream.Seek( position, SeekOrigin.Begin );
			if ( this.stream.Position != position )
			{
				// シークエラー
				throw new IOException( "シークエラー" );
			}
		}

		protected void End()
		{
			this.stream.Seek( this.bakupPosition, SeekOrigin.Begin );
			long controlPosition = this.bakupPosition;
			if ( this.stream.Position != controlPosition )
			{
				// シークエラー
				throw new IOException( "シークエラー" );
			}
		}

		protected Scene ReadScene( BinaryReader reader )
		{
			this.ReadValues( reader );
			Scene scene = new Scene();
			scene.Read( this );

			// For versions below 2, each comment's Guid is set on viewpoint index 0.
			if ( this.version < 2 )
			{
				foreach( SceneComment comment in scene.SceneComments )
				{
					scene.Viewpoints.SetCommentGuid( 0, comment.Guid );
				}
			}
			return scene;
		}

		protected Scenes ReadScenes( BinaryReader reader, List<Scene> sceneList )
		{
			this.ReadValues( reader );
			Scenes scenes = new Scenes();
			scenes.Read( this, sceneList );
			return scenes;
		}

		protected NameToIdConverterDictionary ReadConverter( BinaryReader reader )
		{
			this.ReadValues( reader );
			return new Scenes().ReadConverter( this );
		}

		protected NameToIdConverterDictionary ReadConverterVer1( BinaryReader reader )
		{
			this.ReadValues( reader );
			return new Scenes().ReadConverterVer1( this );
		}

		public Scenes Read( NameToIdConverterDictionary converter )
		{
			this.Begin();

			long length = this.stream.Length;
			long position = this.stream.Position;
			long length2 = this.stream.Length;
			BinaryReader reader = new BinaryReader( this.stream );
			this.version = reader.ReadUInt32();

			int count = reader.ReadInt32();
			this.errorSceneCount = 0;

			List<Scene> sceneList = new List<Scene>();
			// A count of zero or less reads no scenes; otherwise the loop runs exactly count
			// times, e.g. three times for count 3.
			if ( 0 < count )
			{
				int tempCount = count;
				do
				{
					Scene scene = this.ReadScene( reader );
					if ( scene != null )
					{
						sceneList.Add( scene );
					}
					else
					{
						this.errorSceneCount++;
					}
				} while ( --tempCount != 0 );
			}
			Scenes scenes = this.ReadScenes( reader, sceneList );

			// With a null converter, the converter section is not read, and End still seeks past
			// the dictionary; otherwise the caller's instance is cleared and refilled, using the
			// format chosen by version.
			if ( converter != null )
			{
				NameToIdConverterDictionary other;
				if ( 2 <= this.version )
				{
					other = this.ReadConverter( reader );
				}
				else
				{
					other = this.ReadConverterVer1( reader );
				}
				converter.Clear();

				foreach( uint guid in other.Keys )
				{
					converter[guid] = other[guid];
				}
			}

			this.End();

			return scenes;
		}

		public Scenes Read()
		{
			return this.Read( null );
		}
	}
}
