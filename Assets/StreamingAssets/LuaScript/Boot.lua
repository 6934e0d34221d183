-- Boot.lua: the Lua globals the C# side calls (LuaManager.StartLua, LuaFunSet).

Listeners = {}
ActorPositions = {}
Strings = {}
UpdateCount = 0
LogicFrames = 0

-- Lua's own listeners for the events C# fires through LuaFunSet.FireEvent / FireUIEvent.
function AddListener(name, fn)
	Listeners[name] = Listeners[name] or {}
	table.insert(Listeners[name], fn)
end

function CSharpFireEvent(name, ...)
	local list = Listeners[name]
	if list == nil then
		return
	end
	for _, fn in ipairs(list) do
		fn(...)
	end
end

-- Called every frame; partial is true between two full logic steps.
function UpdateLua(partial)
	UpdateCount = UpdateCount + 1
	if not partial then
		LogicFrames = LogicFrames + 1
	end
	if UpdateCount == 1 then
		print("Boot.lua: UpdateLua running")
	end
end

-- A flat list of (id, x, y, z) for every actor.
function SetActorsPosition(...)
	local args = {...}
	for i = 1, #args, 4 do
		ActorPositions[args[i]] = { args[i + 1], args[i + 2], args[i + 3] }
	end
end

function GetScenePkgName(floorId)
	return "Scene/" .. floorId
end

function GetPositionInterpolationByDelegate(actorId, time)
	local p = ActorPositions[actorId] or { 0, 0, 0 }
	return Vector3(p[1], p[2], p[3])
end

function FigherControlCallBackEvent(id, scenePos)
	CSharpFireEvent("FighterControl", id, scenePos)
end

function GetString(key)
	return Strings[key] or key
end

print("Boot.lua: loaded")
