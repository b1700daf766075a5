using LSPD_First_Response.Mod.API;
using LSPD_First_Response.Mod.Callouts;
using System;
using System.Linq;
using System.Windows.Forms;
using System.Collections.Generic;
using Rage;
using UnsafeCallouts.API;
using System.Drawing;
using LSPD_First_Response.Engine.Scripting.Entities;

namespace UnsafeCallouts.Callouts
{
	/// <summary>
	/// Medium probability sets how often the game offers this callout compared with others.
	/// </summary>
	[CalloutInfo("[Unsafe Callouts] Possible Violation Of Protective Order", CalloutProbability.Medium)]
	public class ViolationOfProtectiveOrder : Callout
	{
		private Ped Female;
		private Ped Suspect;
		private Persona suspectPersona;
		private Model chosenFemaleModel;
		private Model chosenSuspectModel;
		private Vehicle SuspectVehicle;
		private Blip FemaleBlip;
		private Blip SuspectBlip;
		private Blip SearchArea;
		private Vector3 Spawnpoint;
		private float heading;
		private States state;
		private Whereabout whereabout;
		private LHandle Pursuit;
		private int femaleCounter;
		private int suspectCounter;

		// Spawnpoints
		private void FillDictionary()
		{
			// Murrieta Avenue
			possibleSpawnpoints.Add(new Vector3(-13.35544f, -1442.585f, 31.09977f), 170.5496f);

			// Backyard 
			possibleSpawnpoints.Add(new Vector3(254.5545f, 24.84688f, 83.95861f), -43.91336f);

			possibleSpawnpoints.Add(new Vector3(1297.224f, -1738.719f, 53.87949f), -26.70359f);
		}

		// Female Peds
		private Model[] femaleModels = new Model[] { "a_f_y_bevhills_02", "a_f_y_yoga_01", "a_f_y_skater_01", "a_f_y_soucent_02" };

		// Male Suspects
		private Model[] suspectModels = new Model[] { "a_m_y_epsilon_02", "a_m_m_soucent_04", "a_m_m_soucent_02", "a_m_m_soucent_01" };

		// Suspect Vehicle Model
		private Model[] vehicleModels = new Model[] { "DOMINATOR", "HABANERO", "ROCOTO", "SCHWARZER", "ADDER", "BLISTA", "DILETTANTE", "PRAIRIE" };

		// Dictionary that stores first spawnpoint vector and the second one being the heading
		private Dictionary<Vector3, float> possibleSpawnpoints = new Dictionary<Vector3, float>();

		/// <summary>
		/// Runs before the callout is offered. Returning false drops the offer, so a spawnpoint
		/// closer than 100 or farther than 2000 units from the player is never offered.
		/// </summary>
		public override bool OnBeforeCalloutDisplayed()
		{
			// Call it here
			FillDictionary();

			// We will chose a random spawnpoint, as well as its heading
			int spawn = Handler.rnd.Next(0, possibleSpawnpoints.Count);
			// The random index is always in [0, Count). With three entries, Next(0, 3) yields 0, 1
			// or 2, and ElementAt reads the position and heading from that same entry.
			Spawnpoint = possibleSpawnpoints.ElementAt(spawn).Key;
			heading = possibleSpawnpoints.ElementAt(spawn).Value;

			// Check the distance from the player's ped to the spawnpoint
			if (Rage.Game.LocalPlayer.Character.Position.DistanceTo(Spawnpoint) <= 100 || Rage.Game.LocalPlayer.Character.Position.DistanceTo(Spawnpoint) >= 2000)
			{
				Game.LogTrivial("[Unsafe Callouts] LOG: Too far away or too close to the callout spawnpoint. Aborting...");
				return false;
			}

			// If everything is good, just proceed with the callout display
			CalloutMessage = "Possible violation of protective order.";
			CalloutPosition = Spawnpoint;
			// The scanner audio is placed at the spawnpoint so the radio call matches the shown
			// callout position.
			Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ViolationOfProtectiveOrder), Spawnpoint);
			return base.OnBeforeCalloutDisplayed();
		}

		/// <summary>
		/// Creates both peds up front. The suspect exists from acceptance, so dispatch can show his
		/// ID later without spawning him then.
		/// </summary>
		public override bool OnCalloutAccepted()
		{
			// Setting the state
			state = States.EnRoute;

			// Callout Interface check and details sending
			if (Handler.isCIRunning)
			{
				CalloutInterfaceFunctions.SendCalloutDetails(this, "CODE 3", "");
			}

			// Display a message
			Game.DisplayNotification("~b~Dispatch: ~s~Respond ~r~code 3.");

			// Setup models for both peds
			chosenFemaleModel = femaleModels[Handler.rnd.Next(femaleModels.Length)];
			chosenSuspectModel = suspectModels[Handler.rnd.Next(suspectModels.Length)];

			// Creating random complete name and other details in the persona
			// Female
			var femalePersona = new Persona(PersonaHelper.GetRandomName(Gender.Female).Item1, PersonaHelper.GetRandomName(Gender.Female).Item2, Gender.Female, PersonaHelper.GetRandomBirthday(), chosenFemaleModel.Name);
			femalePersona.Wanted = false;

			// Initialize the female
			Female = new Ped(chosenFemaleModel, Spawnpoint, heading)
			{
				IsPersistent = true,
				BlockPermanentEvents = true,
			};

			// Asigning it to the ped's response object
			Functions.SetPersonaForPed(Female, femalePersona);

			// Add a blip to it
			FemaleBlip = Female.AttachBlip();
			FemaleBlip.Color = System.Drawing.Color.Yellow;
			FemaleBlip.IsRouteEnabled = true;

			// Creating random complete name and other details in the persona
			// Male
			suspectPersona = new Persona(PersonaHelper.GetRandomName(Gender.Male).Item1, PersonaHelper.GetRandomName(Gender.Male).Item2, Gender.Male, PersonaHelper.GetRandomBirthday(), chosenSuspectModel.ToString());

			// Random chance for suspect to be wanted
			if (Handler.rnd.Next(0, 2) == 1)
			{
				suspectPersona.Wanted = true;
			}

			// Initialize the male suspect
			Suspect = new Ped(chosenSuspectModel, Vector3.Zero, 0f)
			{
				IsPersistent = true,
				BlockPermanentEvents = true,
				Health = 350,
			};

			// Asigning it to the ped's response object
			Functions.SetPersonaForPed(Suspect, suspectPersona);

			// Display female message
			Game.DisplayNotification("char_call911", "char_call911", "Unsafe Callouts", "~y~CALLOUT INFORMATION", $"Caller is {femalePersona.ModelAge} year old woman. Two months ago a ~g~protective order~s~ has been issued because of her former husband after reported domestic violence. Talk to the ~y~caller.");

			return base.OnCalloutAccepted();
		}

		/// <summary>
		/// Runs every tick. Each block is gated on the current state and, where needed, a key
		/// press. The order of the blocks decides which transition can fire in the same tick.
		/// </summary>
		public override void Process()
		{
			base.Process();

			// Register a dialog
			if (Female.Exists() && Rage.Game.LocalPlayer.Character.Position.DistanceTo(Female.Position) <= 5f && Rage.Game.IsKeyDown(Handler.InteractKey) && state == States.EnRoute)
			{
				// Each press advances the caller dialog one line, and femaleCounter records the
				// next line to show.
				switch (femaleCounter)
				{
					case 0:
						Game.DisplaySubtitle("~b~Dispatch: ~s~Hello ma'am, what seems to be the issue?");
						femaleCounter++;
						break;
					case 1:
						Game.DisplaySubtitle("~y~Caller: ~s~Hi officer, I have a proper suspicion on my former husband that he is violating the protective order. I had seen him prowling outside my window, multiple times!");
						femaleCounter++;
						break;
					case 2:
						Game.DisplaySubtitle("~b~Player: ~s~Okay ma'am, do you know husband's whereabouts right now?");
						femaleCounter++;
						break;
					case 3:
						Game.DisplaySubtitle("~y~Caller: ~s~I am not sure sir. He may be ~y~on foot ~s~or in ~y~a car ~s~somewhere around here..");
						femaleCounter++;
						break;
					case 4:
						// Runs on its own fiber so the fades and waits don't stall Process. The
						// counter moves past the last line first, so a press during the fades
						// starts no second fiber; the caller is deleted while the screen is black.
						femaleCounter++;
						GameFiber.StartNew(() =>
						{
							Game.DisplaySubtitle("~b~Player: ~s~Thank you ma'am, please stay in the house for now.");
							GameFiber.Wait(1000);
							Game.FadeScreenOut(2000);

							GameFiber.WaitUntil(() => Game.IsScreenFadedOut);

							if (FemaleBlip.Exists())
								FemaleBlip.Delete();

							Female.Delete();
							GameFiber.Wait(1000);
							Game.FadeScreenIn(2000);

							// Fade In and let the player to continue
							GameFiber.WaitUntil(() => Game.IsScreenFadedIn);
							// The hint is shown only after the fade-in finishes, so the player
							// cannot request credentials while the screen is dark.
							Game.DisplayHelp($"Press ~b~{Handler.InteractKey.ToString()} ~s~to receive ~o~suspect's~s~ credentials from ~b~dispatch.");

							// Increment to state that says that the player can receive suspect's credentials
							state = States.CanReceiveCredentials;
						});
						break;
				}
			}

			// Next part of this callout
			if (state == States.CanReceiveCredentials && Rage.Game.IsKeyDown(Handler.InteractKey))
			{
				// Setting the state here first means the credentials block runs only once, however
				// long the key is held.
				state = States.CredentialsGiven;

				// Add some randomization factor here
				int loc = Handler.rnd.Next(10);

				// 5 or less -> On foot
				// more than 5 -> In car
				if (loc <= 5)
				{
					whereabout = Whereabout.OnFoot;
				}
				else
				{
					whereabout = Whereabout.InCar;
				}

				// Display the suspect's ID
				Functions.DisplayPedId(Suspect, false);
			}

			// If the suspect on foot has wandered far enough from the spawnpoint, mark him as found
			if (whereabout == Whereabout.OnFoot && Suspect.Position.DistanceTo(Spawnpoint) >= 180f
				&& state == States.SuspectSpawned)
			{
				state = States.SuspectFound;

				SearchArea.Delete();

				SuspectBlip = Suspect.AttachBlip();
				SuspectBlip.Color = System.Drawing.Color.DarkOrange;

				Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.WantedFelonOnTheLoose), Suspect.Position);
			}

			// If the suspect is on foot, spawn at a random location after some time has passed
			if (state == States.CredentialsGiven && whereabout == Whereabout.OnFoot)
			{
				// The state moves on at once so the suspect is placed a single time.
				state = States.SuspectSpawned;

				if (SearchArea.Exists())
					SearchArea.Delete();

				// Spawn a search area after credentials of suspect were given
				SearchArea = new Blip(Spawnpoint, 85f)
				{
					Color = System.Drawing.Color.Yellow,
					Alpha = 0.6f
				};

				// Set ped's position and let him wander the area
				Suspect.Position = World.GetNextPositionOnStreet(Spawnpoint.Around(60f, 85f));
				Suspect.Tasks.Wander();

				Game.DisplayNotification($"~b~Dispatch: ~s~Search the ~y~area ~s~for the suspect. He may be ~y~on foot ~s~or in ~y~a car.");
			}

			// Event for suspect's ped on foot
			if (Rage.Game.LocalPlayer.Character.Position.DistanceTo(Suspect.Position) <= 5f
				&& state == States.SuspectFound
				&& whereabout == Whereabout.OnFoot && Rage.Game.IsKeyDown(Handler.InteractKey))
			{

				if (Handler.rnd.Next(3) == 2 && suspectCounter == 0)
				{
					state = States.Pursuit;

					// Attach the suspect to the pursuit
					SuspectBlip.Delete();
					Pursuit = Functions.CreatePursuit();
					Functions.AddPedToPursuit(Pursuit, Suspect);
					Functions.SetPursuitIsActiveForPlayer(Pursuit, true);

					Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Rage.Game.LocalPlayer.Character.Position);
				}

				// Start every dialog here
				switch (suspectCounter)
				{
					case 0:
						Game.DisplaySubtitle("~b~Player: ~s~Hello sir, what are you doing here?");

						// His wander task is cleared first so the Face call is not overridden by
						// walking.
						Suspect.Tasks.Clear();             // Clear a task

						Suspect.Face(Rage.Game.LocalPlayer.Character);      // Face him towards the player
						suspectCounter++;

						break;
					case 1:
						Game.DisplaySubtitle("~o~Suspect: ~s~Hi officer, just hanging out, is something wrong?");
						suspectCounter++;
						break;
					case 2:
						if (suspectPersona.Wanted)
						{
							Game.DisplaySubtitle("~b~Player: ~s~Sir, you have a ~r~warrant. ~s~Stay here.");
						}
						else
						{
							Game.DisplaySubtitle("~b~Player: ~s~I'm gonna ask you for your ID.");
						}
						suspectCounter++;
						break;
					case 3:
						// Random chance that suspect will flee
						int msgSelect = Handler.rnd.Next(10);

						if (msgSelect <= 5)
						{
							// Runs on a fiber so the half-second pause before the pursuit does not
							// block Process.
							GameFiber.StartNew(() =>
							{
								Game.DisplaySubtitle("~o~Suspect: ~s~Fuck you!");
								GameFiber.Wait(500);

								Pursuit = Functions.CreatePursuit();
								Functions.AddPedToPursuit(Pursuit, Suspect);
								Functions.SetPursuitIsActiveForPlayer(Pursuit, true);

								state = States.Pursuit;
								SuspectBlip.Delete();

								Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Rage.Game.LocalPlayer.Character.Position);

								suspectCounter += 2;
							});
						}
						else
						{
							Game.DisplayHelp($"Deal with the situation as you see fit.");
						}

						suspectCounter++;
						break;
					case 4:
						Game.DisplayHelp("No further speech.");
						suspectCounter++;
						break;
					default:
						break;
				}
			}

			// If the state says that credentials were given and the suspect is in a car, spawn him in a vehicle
			if (state == States.CredentialsGiven && whereabout == Whereabout.InCar)
			{
				state = States.SuspectSpawned;

				if (SearchArea.Exists())
					SearchArea.Delete();

				// Spawn a search area after credentials of suspect were given
				SearchArea = new Blip(Spawnpoint, 85f)
				{
					Color = System.Drawing.Color.Yellow,
					Alpha = 0.6f
				};

				// Setup the suspect vehicle
				SuspectVehicle = new Rage.Vehicle(vehicleModels[Handler.rnd.Next(vehicleModels.Length)], World.GetNextPositionOnStreet(Spawnpoint.Around(70f, 85f)))
				{
					IsEngineOn = false,
					IsPersistent = true,
				};

				// Seat -1 is the driver's seat.
				Suspect.WarpIntoVehicle(SuspectVehicle, -1);
				SuspectVehicle.Windows[0].RollDown();

				Game.DisplayNotification($"~b~Dispatch: ~s~Search the ~y~area ~s~for the suspect. He may be ~y~on foot ~s~or in ~y~a car.");
			}

			// Once the player is near, mark the suspect as found
			if (Rage.Game.LocalPlayer.Character.Position.DistanceTo(Suspect.Position) <= 12.5f && state == States.SuspectSpawned)
			{
				state = States.SuspectFound;
				SearchArea.Delete();

				SuspectBlip = Suspect.AttachBlip();
				SuspectBlip.Color = System.Drawing.Color.DarkOrange;
			}

			// If player is close enough and is searching the suspect inside a car
			if (Rage.Game.LocalPlayer.Character.Position.DistanceTo(Suspect.Position) <= 5f
				&& state == States.SuspectFound
				&& Rage.Game.IsKeyDown(Handler.InteractKey)
				&& whereabout == Whereabout.InCar)
			{
				if (Handler.rnd.Next(3) == 2 && suspectCounter == 0)
				{
					state = States.Pursuit;

					// Attach the suspect to the pursuit
					SuspectBlip.Delete();
					Pursuit = Functions.CreatePursuit();
					Functions.AddPedToPursuit(Pursuit, Suspect);
					Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
					SuspectVehicle.Windows[0].RollUp();

					Functions.PlayScannerAudioUsingPosition(Scanner.PlayAudio(Scanner.Crime.ResistingArrest), Rage.Game.LocalPlayer.Character.Position);
				}

				// Start dialog
				switch (suspectCounter)
				{
					case 0:
						Game.DisplaySubtitle("~b~Player: ~s~Hello sir, what are you doing here?");
						suspectCounter++;
						break;
					case 1:
						Game.DisplaySubtitle("~o~Suspect: ~s~Just sitting in a car, am I doing something wrong?");
						suspectCounter++;
						break;
					case 2:
						Game.DisplaySubtitle("~b~Dispatch: ~s~You don't know that your ex-wife lives around here?");
						suspectCounter++;
						break;
					case 3:
						Game.DisplaySubtitle("~o~Suspect: ~s~No sir, I happen to not be informed that my ex-wife lives here. Am I under arrest or something??");
						suspectCounter++;
						break;
					case 4:
						// An unwanted suspect skips the arrest line and jumps from 4 to 6,
						// straight to the closing message.
						if (suspectPersona.Wanted)
						{
							Game.DisplaySubtitle("~b~Player: ~s~Actually sir, you are. You have an active ~r~warrant ~s~and you have violated a protective order.");
							suspectCounter++;
						}
						else
						{
							Game.DisplayHelp($"Deal with the ~y~situation ~s~as you see fit.");
							suspectCounter += 2;
						}
						break;
					case 5:
						// Randomization factor, where suspect may comply with player and get out of his car or flee
						int msgSelect = Handler.rnd.Next(10);

						if (msgSelect <= 6)
						{
							GameFiber.StartNew(() =>
							{
								Game.DisplaySubtitle("~o~Suspect: ~s~Fuck this.. Imma outta here!");
								suspectCounter++;
								GameFiber.Wait(750);
								SuspectBlip.Delete();

								Pursuit = Functions.CreatePursuit();
								Functions.AddPedToPursuit(Pursuit, Suspect);
								Functions.SetPursuitIsActiveForPlayer(Pursuit, true);
								SuspectVehicle.Windows[0].RollUp();

								state = States.Pursuit;
							});
						}
						else
						{
							GameFiber.StartNew(() =>
							{
								Game.DisplaySubtitle("~o~Suspect: ~s~Okay sir, I don't want any troubles..");
								Suspect.Tasks.LeaveVehicle(LeaveVehicleFlags.LeaveDoorOpen);
								// Waits until he is out of the car before he puts his hands up or
								// runs.
								GameFiber.WaitUntil(() => Suspect.IsOnFoot);

								int chanceToFlee = Handler.rnd.Next(4);

								if (chanceToFlee == 3)
								{
									SuspectBlip.Delete();

									Pursuit = Functions.CreatePursuit();
									Functions.AddPedToPursuit(Pursuit, Suspect);
									Functions.SetPursuitIsActiveForPlayer(Pursuit, true);

									state = States.Pursuit;
								}
								else
									Suspect.Tasks.PutHandsUp(-1, Rage.Game.LocalPlayer.Character);
							});
						}


						suspectCounter++;
						break;
					case 6:
						Game.DisplayHelp("No further speech.");
						suspectCounter++;
						break;
					default:
						break;
				}
			}

			// End the callout if the pursuit has ended, any of the peds were neutralised, the suspect was arrested/cuffed or the scene was cleared.
			if (!(state != States.Pursuit || Functions.IsPursuitStillRunning(Pursuit)) || Rage.Game.IsKeyDown(Handler.EndCalloutKey))
			{
				Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
				Game.DisplayNotification($"~b~Dispatch: ~s~Scene is ~g~code 4.");
				End();
			}
			else if (Suspect.IsDead)
			{
				Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectWasted));
				Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
				End();
			}
			else if (Suspect.IsCuffed)
			{
				Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.SuspectArrested));
				Game.DisplayNotification("~b~Dispatch: ~s~Scene is ~g~code 4.");
				End();
			}
			else if (Rage.Game.LocalPlayer.Character.IsDead)
			{
				Functions.PlayScannerAudio(Scanner.Code4(Scanner.Code4Type.Code4));
				End();
			}
		}

		/// <summary>
		/// Every entity is checked with Exists before release, because the callout can end at any
		/// state, before the suspect's vehicle, blip or search area were created.
		/// </summary>
		public override void End()
		{
			base.End();

			// Dismiss the ped
			if (Suspect.Exists()) Suspect.Dismiss();
			if (SuspectBlip.Exists()) SuspectBlip.Delete();
			if (SuspectVehicle.Exists()) SuspectVehicle.Dismiss();

			if (Female.Exists()) Female.Dismiss();
			if (FemaleBlip.Exists()) FemaleBlip.Delete();

			if (SearchArea.Exists()) SearchArea.Delete();

			// Gracefully close a chase if there's any
			if (state == States.Pursuit && Functions.IsPursuitStillRunning(Pursuit)) Functions.ForceEndPursuit(Pursuit);

			Game.LogTrivial("[Unsafe Callouts] Possible Violation Of Protective Order callout has been cleaned up.");
		}

		/// <summary>
		/// Callout progress. Transitions only move forward, and each block advances the state
		/// before acting so that it runs once.
		/// </summary>
		private enum States
		{
			EnRoute,
			CanReceiveCredentials,
			CredentialsGiven,
			SuspectSpawned,
			SuspectFound,
			Pursuit
		}

		/// <summary>
		/// Chosen once, when credentials are given, and it decides which spawn and dialog blocks
		/// apply.
		/// </summary>
		private enum Whereabout
		{
			OnFoot,
			InCar,
		}
	}
}
