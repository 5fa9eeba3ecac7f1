// The cube, wallet, shop and code commands of the web-service stand-in: the player's cubes and bought robots in the store, the lists from the data file.
// Keys and real-money purchases are never granted; in-game currency pays what the wallet covers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace GameServers
{
	partial class WebServiceRoom
	{
		// The cubes the player owns, id and count; a new player's are the cube list's, each the data file's count.
		Dictionary<uint, uint> Inventory()
		{
			string stored = Store.Get(User, "inventory");
			if (stored != null)
				return JsonSerializer.Deserialize<Dictionary<uint, uint>>(stored);
			Dictionary<uint, uint> inventory = new Dictionary<uint, uint>();
			foreach (JsonElement cube in Data("LoadCubeItemList").EnumerateArray())
				inventory[cube.GetProperty("id").GetUInt32()] = Data("NewPlayerCubeCount").GetUInt32();
			return inventory;
		}

		void SetInventory(Dictionary<uint, uint> inventory)
		{
			Store.Set(User, "inventory", JsonSerializer.Serialize(inventory));
		}

		JsonElement? CatalogEntry(uint cube)
		{
			foreach (JsonElement entry in Data("LoadCubeCatalog").EnumerateArray())
				if (entry.GetProperty("id").GetUInt32() == cube)
					return entry;
			return null;
		}

		// What a cube sells for: the catalog's soft cost times the sell scale, rounded up as the depot shows it.
		uint SellPrice(JsonElement catalogEntry)
		{
			return (uint)System.Math.Ceiling(catalogEntry.GetProperty("softCost").GetUInt32() * Data("LoadIncomeScalesSellData").GetDouble());
		}

		object[] LoadCubeItemList()
		{
			return Table("LoadCubeItemList");
		}

		object[] LoadCubeCatalog()
		{
			return Table("LoadCubeCatalog");
		}

		object[] RetrieveCubeInventory()
		{
			return Pairs(Inventory()).ToArray();
		}

		// Each requested cube's value packs the counts bought with soft currency (bits 0-9), with hard currency (10-19) and sold (20 up).
		// A sale is worth the catalog's soft cost times the sell scale, rounded up as the depot shows it; it pays toward the cubes bought.
		object[] BuyCubes()
		{
			Dictionary<uint, uint> inventory = Inventory();
			Dictionary<uint, uint> totals = new Dictionary<uint, uint>();
			ulong soft = 0, hard = 0, sold = 0;
			for (uint i = 0; i < Request.GetUInt(0); i++)
			{
				uint cube = Request.GetUInt(1 + 2 * i), amounts = Request.GetUInt(2 + 2 * i);
				JsonElement? price = CatalogEntry(cube);
				if (price == null)
					throw new ServiceRefusal("No cube " + cube + " in the catalog");
				uint owned;
				inventory.TryGetValue(cube, out owned);
				ulong total = (ulong)owned + (amounts & 0x3FF) + ((amounts >> 10) & 0x3FF);
				if (total < amounts >> 20)
					throw new ServiceRefusal("Not enough cubes to sell");
				soft += (amounts & 0x3FF) * (ulong)price.Value.GetProperty("softCost").GetUInt32();
				hard += ((amounts >> 10) & 0x3FF) * (ulong)price.Value.GetProperty("hardCost").GetUInt32();
				sold += (amounts >> 20) * (ulong)SellPrice(price.Value);
				totals[cube] = inventory[cube] = (uint)(total - (amounts >> 20));
			}
			uint[] wallet = Wallet();
			if (soft > wallet[0] + sold || hard > wallet[1])
				throw new ServiceRefusal("Not enough currency for these cubes");
			Store.Set(User, "wallet", (wallet[0] + sold - soft) + " " + (wallet[1] - hard));
			SetInventory(inventory);
			wallet = Wallet();
			List<object> reply = new List<object> { wallet[0], wallet[1] };
			reply.AddRange(Pairs(totals));
			return reply.ToArray();
		}

		object[] LoadWallet()
		{
			uint[] wallet = Wallet();
			return new object[] { wallet[0], wallet[1] };
		}

		// No award here: 0, then the stored balance.
		object[] DailyLogin()
		{
			uint[] wallet = Wallet();
			return new object[] { 0u, wallet[0], wallet[1] };
		}

		// The price points may be shown; nothing here takes a payment.
		object[] LoadGalaxyCash()
		{
			return Table("LoadGalaxyCash");
		}

		object[] BuyGCWithExternalMethod()
		{
			throw new ServiceRefusal("No payment service is available");
		}

		object[] FinaliseSteamTransaction()
		{
			throw new ServiceRefusal("No payment service is available");
		}

		object[] BuyPremiumPack()
		{
			throw new ServiceRefusal("No payment service is available");
		}

		// The packs on sale: a description, the days, the galaxy-cash price and the pack's number.
		object[] LoadPremiumPackData()
		{
			return Table("LoadPremiumPackData");
		}

		// No premium time left.
		object[] GetPremiumInfo()
		{
			return new object[] { 0u };
		}

		object[] ApplySerialKey()
		{
			throw new ServiceRefusal("This serial key is not valid");
		}

		object[] ApplyPromoCode()
		{
			throw new ServiceRefusal("This promo code is not valid");
		}

		object[] RetrieveRobotShopList()
		{
			return Table("RetrieveRobotShopList");
		}

		// The robot at the list position, in the client's robot format: the cube count, then each cube's id, grid x, y, z and rotation.
		byte[] ShopRobot(int position)
		{
			JsonElement cubes = Data("RetrieveRobotShopItemContent")[position];
			MemoryStream robot = new MemoryStream();
			BinaryWriter writer = new BinaryWriter(robot);
			writer.Write(cubes.GetArrayLength());
			foreach (JsonElement cube in cubes.EnumerateArray())
			{
				writer.Write(cube[0].GetUInt32());
				for (int i = 1; i < 5; i++)
					writer.Write(cube[i].GetByte());
			}
			return robot.ToArray();
		}

		object[] RetrieveRobotShopItemContent()
		{
			return new object[] { ShopRobot(Request.GetInt(0)) };
		}

		// Paid from the currency the item names (soft when priceIsRP); the robot's cubes join the inventory.
		object[] PurchaseRobot()
		{
			JsonElement shop = Data("RetrieveRobotShopList");
			int position = 0;
			while (position < shop.GetArrayLength() && shop[position].GetProperty("index").GetUInt32() != Request.GetUInt(0))
				position++;
			if (position == shop.GetArrayLength())
				throw new ServiceRefusal("No such robot in the shop");
			JsonElement item = shop[position];
			if (!Spend(item.GetProperty("priceIsRP").GetBoolean() ? 0 : 1, item.GetProperty("price").GetUInt32()))
				throw new ServiceRefusal("Not enough currency for this robot");
			Dictionary<uint, uint> cubes = new Dictionary<uint, uint>(), inventory = Inventory();
			foreach (JsonElement cube in Data("RetrieveRobotShopItemContent")[position].EnumerateArray())
			{
				uint id = cube[0].GetUInt32(), count, owned;
				cubes.TryGetValue(id, out count);
				inventory.TryGetValue(id, out owned);
				cubes[id] = count + 1;
				inventory[id] = owned + 1;
			}
			SetInventory(inventory);
			uint slot = KeepBoughtRobot(item.GetProperty("robotName").GetString(), ShopRobot(position));
			uint[] wallet = Wallet();
			List<object> reply = new List<object> { wallet[0], wallet[1], slot, 0u };
			reply.AddRange(Pairs(cubes));
			return reply.ToArray();
		}

		// The bought robot goes into a new garage slot.
		uint KeepBoughtRobot(string name, byte[] robot)
		{
			Garage garage = LoadGarage();
			garage.Slots.Add(new GarageSlot { Name = name, Robot = robot });
			SaveGarage(garage);
			return (uint)garage.Slots.Count - 1;
		}

		object[] LoadSpecialItemList()
		{
			return new object[] { 0 };
		}

		object[] LoadIncomeScalesSellData()
		{
			return new object[] { Data("LoadIncomeScalesSellData").GetDouble() };
		}

		// No premium bonus, no bonus to others, no limit.
		object[] LoadIncomeScalesPremiumFactor()
		{
			return new object[] { 0, 0, 0 };
		}

		object[] LoadCPUBonus()
		{
			return new object[] { 0u };
		}

		// Nothing to reset here.
		object[] ResetDemoAccount()
		{
			return new object[0];
		}
	}
}
