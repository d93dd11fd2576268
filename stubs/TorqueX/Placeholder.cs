namespace GarageGames.Torque.Core { }
