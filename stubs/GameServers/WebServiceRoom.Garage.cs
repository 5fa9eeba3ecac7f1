// The garage's and the robots' commands of the web-service stand-in: the player's garage in the store, a new player's from the data file.
using System;
using System.Collections.Generic;
using System.Text.Json;

namespace GameServers
{
	partial class WebServiceRoom
	{
		// A robot of no cubes.
		static readonly byte[] NoRobot = new byte[4];

		Garage LoadGarage()
		{
			return Garage.Load(Server, User);
		}

		void SaveGarage(Garage garage)
		{
			Store.Set(User, "garage", JsonSerializer.Serialize(garage));
		}

		// Sets the robot of a slot and keeps the garage.
		void SetRobot(uint slot, byte[] robot, bool compressed)
		{
			Garage garage = LoadGarage();
			garage.Slots[(int)slot].Robot = robot;
			garage.Slots[(int)slot].Compressed = compressed;
			SaveGarage(garage);
		}

		// The request's values as text, to keep what the client sends.
		string RequestText()
		{
			string[] values = new string[RequestCount];
			for (uint i = 0; i < RequestCount; i++)
				values[i] = Convert.ToString(Request[i]);
			return string.Join(" ", values);
		}

		// Each slot: name, tier 0, cube count, not rewarded, no sunk cubes, the first class.
		object[] LoadGarageData()
		{
			Garage garage = LoadGarage();
			List<object> reply = new List<object> { (uint)garage.Slots.Count, garage.Current };
			foreach (GarageSlot slot in garage.Slots)
				reply.AddRange(new object[] { slot.Name, 0u, BitConverter.ToUInt32(slot.Robot, 0), false, 0u, 0 });
			return reply.ToArray();
		}

		object[] LoadCurrentRobot()
		{
			Garage garage = LoadGarage();
			return new object[] { garage.Current, garage.CurrentSlot.Robot, garage.CurrentSlot.Compressed };
		}

		object[] LoadRobot()
		{
			GarageSlot slot = LoadGarage().Slots[Request.GetInt(0)];
			return new object[] { slot.Robot, slot.Compressed };
		}

		object[] SaveRobot()
		{
			SetRobot(LoadGarage().Current, Request.GetByteArray(0), Request.GetBoolean(1));
			return new object[0];
		}

		object[] ClearRobot()
		{
			SetRobot(Request.GetUInt(0), NoRobot, false);
			return new object[0];
		}

		object[] SetCurrentRobot()
		{
			Garage garage = LoadGarage();
			garage.Current = Request.GetUInt(0);
			SaveGarage(garage);
			return new object[0];
		}

		object[] SetRobotName()
		{
			Garage garage = LoadGarage();
			garage.Slots[Request.GetInt(0)].Name = Request.GetString(1);
			SaveGarage(garage);
			return new object[0];
		}

		// The robot leaves the slot and its cubes are sold as the depot sells them, each paid its sell price and taken from the inventory;
		// the reply is the new soft currency balance.
		object[] SellRobot()
		{
			byte[] robot = LoadGarage().Slots[Request.GetInt(0)].Robot;
			Dictionary<uint, uint> inventory = Inventory();
			uint[] wallet = Wallet();
			for (int i = 0; i < BitConverter.ToInt32(robot, 0); i++)
			{
				uint cube = BitConverter.ToUInt32(robot, 4 + 8 * i), owned;
				JsonElement? price = CatalogEntry(cube);
				if (price != null)
					wallet[0] += SellPrice(price.Value);
				if (inventory.TryGetValue(cube, out owned) && owned > 0)
					inventory[cube] = owned - 1;
			}
			Store.Set(User, "wallet", wallet[0] + " " + wallet[1]);
			SetInventory(inventory);
			SetRobot(Request.GetUInt(0), NoRobot, false);
			return new object[] { wallet[0] };
		}

		// Valid, bay 0, reason 0.
		object[] ValidateRobot()
		{
			return new object[] { true, 0, 0 };
		}

		object[] SetRobotInGame()
		{
			return new object[0];
		}

		object[] NotifyCurrentHealth()
		{
			return new object[0];
		}

		// The cost in hard currency, the cost in soft currency, the slots left to buy with soft currency.
		object[] LoadGarageSlotCost()
		{
			JsonElement cost = Data("LoadGarageSlotCost");
			return new object[] { cost[0].GetUInt32(), cost[1].GetUInt32(), cost[2].GetUInt32() };
		}

		object[] BuyGarageSlotRP()
		{
			return BuyGarageSlot(0, Data("LoadGarageSlotCost")[1].GetUInt32());
		}

		object[] BuyGarageSlotGC()
		{
			return BuyGarageSlot(1, Data("LoadGarageSlotCost")[0].GetUInt32());
		}

		// An empty slot more, paid from the wallet; the reply is the new balance and the slot's name.
		object[] BuyGarageSlot(int currency, uint cost)
		{
			if (!Spend(currency, cost))
				throw new ServiceRefusal(currency == 0 ? "Not enough robot points" : "Not enough galaxy cash");
			Garage garage = LoadGarage();
			string name = Data("NewGarageSlotName").GetString();
			garage.Slots.Add(new GarageSlot { Name = name, Robot = NoRobot });
			SaveGarage(garage);
			uint[] wallet = Wallet();
			return new object[] { wallet[0], wallet[1], name };
		}

		object[] SaveDamagedCubes()
		{
			Store.Set(User, "damagedCubes", RequestText());
			return new object[0];
		}

		object[] RepairDamagedCubes()
		{
			if (Store.Has(User, "damagedCubes"))
				Store.Delete(User, "damagedCubes");
			return new object[0];
		}

		// Enabled, then the count and the garage slot of each alternative robot (-1 none).
		object[] LoadAltMachineSelection()
		{
			int[] slots = JsonSerializer.Deserialize<int[]>(Store.Get(User, "altMachines") ?? Data("LoadAltMachineSelection").GetRawText());
			List<object> reply = new List<object> { true, slots.Length };
			foreach (int slot in slots)
				reply.Add(slot);
			return reply.ToArray();
		}

		object[] ConfirmAltMachineSelection()
		{
			int[] slots = new int[Request.GetInt(0)];
			for (int i = 0; i < slots.Length; i++)
				slots[i] = Request.GetInt((uint)i + 1);
			Store.Set(User, "altMachines", JsonSerializer.Serialize(slots));
			return new object[] { 0 };
		}

		// Not active.
		object[] LoadBlinkAvailability()
		{
			return new object[0];
		}

		// The practice battle's settings from the data file (the first value is read as the number of computer robots at once), then its
		// computer robots, each build in the robot format.
		object[] LoadSingleplayerData()
		{
			JsonElement data = Data("LoadSingleplayerData");
			List<object> reply = new List<object>();
			AddValues(reply, data.GetProperty("settings"));
			reply.Add(data.GetProperty("robots").GetArrayLength());
			foreach (JsonElement robot in data.GetProperty("robots").EnumerateArray())
				foreach (JsonProperty value in robot.EnumerateObject())
					if (value.Name == "robot")
						reply.Add(Convert.FromBase64String(value.Value.GetString()));
					else
						AddValues(reply, value.Value);
			return reply.ToArray();
		}

		object[] SaveHotbarLayout()
		{
			Store.Set(User, "hotbar", RequestText());
			return new object[0];
		}
	}
}
