Shader "Interference/Red" {}
